/* Stand-in for libStretgy.so, the native strategy engine, which is not rebuilt. It keeps the
   callback each client registers, listens for that client on the strategy bus and hands the
   body of every startstrategy message back through the callback, as the order packet a
   strategy would place. StartData and DisposeData only note the stream count. */
#include <nanomsg/nn.h>
#include <nanomsg/pubsub.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define STRATEGY_BUS "ipc:///tmp/eventpubsub.ipc" /* Global.InProcAddress */
#define STARTSTRATEGY 7                          /* MessageType.startstrategy */
#define MAX_CLIENTS 64
#define PACKET_SIZE 1024                         /* the callback marshals 1024 bytes */

typedef void (*ProgressCallback)(unsigned char *value, int size);

struct client {
    long long id;
    ProgressCallback callback;
    volatile int running;
    pthread_t thread;
};

static struct client clients[MAX_CLIENTS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void *listen_bus(void *arg)
{
    struct client *c = arg;
    char topic_text[32];
    long long topic;
    int timeout = 200;
    int s = nn_socket(AF_SP, NN_SUB);

    snprintf(topic_text, sizeof topic_text, "%d%lld", STARTSTRATEGY, c->id);
    topic = atoll(topic_text);
    nn_setsockopt(s, NN_SUB, NN_SUB_SUBSCRIBE, &topic, sizeof topic);
    nn_setsockopt(s, NN_SOL_SOCKET, NN_RCVTIMEO, &timeout, sizeof timeout);
    nn_connect(s, STRATEGY_BUS);
    while (c->running) {
        char *msg = NULL;
        int n = nn_recv(s, &msg, NN_MSG, 0);
        if (n < 0)
            continue;
        if (n > (int)sizeof topic && n - (int)sizeof topic <= PACKET_SIZE) {
            unsigned char packet[PACKET_SIZE] = {0};
            int size = n - (int)sizeof topic;
            memcpy(packet, msg + sizeof topic, size);
            c->callback(packet, size);
        }
        nn_freemsg(msg);
    }
    nn_close(s);
    return NULL;
}

static void stop(struct client *c)
{
    c->running = 0;
    pthread_join(c->thread, NULL);
    c->callback = NULL;
}

void PassRefOfMethod(ProgressCallback callback, long long clientId)
{
    int i, free_slot = -1;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_CLIENTS; i++) {
        if (clients[i].callback && clients[i].id == clientId)
            stop(&clients[i]);
        if (!clients[i].callback && free_slot < 0)
            free_slot = i;
    }
    if (free_slot >= 0) {
        struct client *c = &clients[free_slot];
        c->id = clientId;
        c->callback = callback;
        c->running = 1;
        pthread_create(&c->thread, NULL, listen_bus, c);
        printf("libStretgy: client %lld registered\n", clientId);
    fflush(stdout);
    }
    pthread_mutex_unlock(&lock);
}

void DisposeCPP(long long clientId)
{
    int i;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_CLIENTS; i++)
        if (clients[i].callback && clients[i].id == clientId)
            stop(&clients[i]);
    pthread_mutex_unlock(&lock);
    printf("libStretgy: client %lld released\n", clientId);
    fflush(stdout);
}

void StartData(short numStream)
{
    printf("libStretgy: StartData %d stream(s)\n", numStream);
    fflush(stdout);
}

void DisposeData(void)
{
    printf("libStretgy: DisposeData\n");
    fflush(stdout);
}
