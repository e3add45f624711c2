/*
 * Keeps a pool of SocketAsyncEventArgs objects in a stack. Pop and Push each lock the stack, so
 * several threads can take and return objects. Pop gives null instead of throwing when the pool is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace NNFServer
{
	internal sealed class OsAsyncEventStack
    {
        private readonly Stack<SocketAsyncEventArgs> _socketstack;

        /// <summary>
        /// maxCapacity only sets the starting capacity of the Stack; Push can still grow it past
        /// that size.
        /// </summary>
        public OsAsyncEventStack(int maxCapacity)
        {
            _socketstack = new Stack<SocketAsyncEventArgs>(maxCapacity);
        }

        public SocketAsyncEventArgs Pop()
        {
            lock (_socketstack)
            {
                // may return null if stack is empty
                return _socketstack.Count > 0 ? _socketstack.Pop() : null;
            }
        }

        public void Push(SocketAsyncEventArgs item)
        {
            if (item == null) throw new ArgumentNullException("item");
            lock (_socketstack)
            {
                _socketstack.Push(item);
            }
        }
    }
}
