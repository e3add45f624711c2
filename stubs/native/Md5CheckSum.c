/* Stand-in for libMd5CheckSum.so, which can't be had: md5CheckSum writes the MD5 of the buffer
   into dst (16 bytes), handing the work on to OpenSSL's libcrypto. */
#include <openssl/evp.h>

void md5CheckSum(const unsigned char *buffer, int size, unsigned char *dst)
{
    EVP_Digest(buffer, (size_t)size, dst, NULL, EVP_md5(), NULL);
}
