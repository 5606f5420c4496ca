/*
 * Wraps a shared ReaderWriterLockSlim so that one instance records which single lock mode it
 * entered and releases exactly that mode, which lets a using block pair every enter with an exit.
 * While a mode is held, entering any mode again throws. ExitLock clears the recorded mode, and
 * Dispose also drops the lock reference so that later Enter calls throw ObjectDisposedException.
 */
using System;
using System.Threading;

namespace PrisaVan.Products.Library
{
    internal sealed class ReaderWriterLockMgr : IDisposable
    {
        /// <summary>
        /// Records the mode currently held. None is the default value, so a new instance starts out
        /// holding nothing.
        /// </summary>
        private enum LockTypes
        {
            None,
            Read,
            Write,
            Upgradeable
        }

        /// <summary>
        /// The lock is shared, not owned by this instance. Dispose sets this to null, and that null
        /// is how the Enter methods detect disposal.
        /// </summary>
        private ReaderWriterLockSlim _readerWriterLock;

        private LockTypes _enteredLockType;

        public ReaderWriterLockMgr(ReaderWriterLockSlim readerWriterLock)
        {
            if (readerWriterLock == null)
            {
                throw new ArgumentNullException("readerWriterLock");
            }
            _readerWriterLock = readerWriterLock;
        }

        public void EnterReadLock()
        {
            if (_readerWriterLock == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            // This guard stops one instance from holding two modes, since ExitLock can release
            // only the mode it recorded.
            if (_enteredLockType != LockTypes.None)
            {
                throw new InvalidOperationException("Create a new ReaderWriterLockMgr for each state you wish to enter");
            }
            // The lock is entered before the mode is recorded, so if entering throws, the instance
            // still reports None and will not try to exit.
            _readerWriterLock.EnterReadLock();
            _enteredLockType = LockTypes.Read;
        }

        public void EnterWriteLock()
        {
            if (_readerWriterLock == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            if (_enteredLockType != LockTypes.None)
            {
                throw new InvalidOperationException("Create a new ReaderWriterLockMgr for each state you wish to enter");
            }
            _readerWriterLock.EnterWriteLock();
            _enteredLockType = LockTypes.Write;
        }

        public void EnterUpgradeableReadLock()
        {
            if (_readerWriterLock == null)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            if (_enteredLockType != LockTypes.None)
            {
                throw new InvalidOperationException("Create a new ReaderWriterLockMgr for each state you wish to enter");
            }
            _readerWriterLock.EnterUpgradeableReadLock();
            _enteredLockType = LockTypes.Upgradeable;
        }

        /// <summary>
        /// Returns false when nothing is held. Because the mode is reset to None after each exit,
        /// repeated calls from Dispose or the finalizer do not exit twice.
        /// </summary>
        public bool ExitLock()
        {
            switch (_enteredLockType)
            {
                case LockTypes.Read:
                    _readerWriterLock.ExitReadLock();
                    _enteredLockType = LockTypes.None;
                    return true;
                case LockTypes.Write:
                    _readerWriterLock.ExitWriteLock();
                    _enteredLockType = LockTypes.None;
                    return true;
                case LockTypes.Upgradeable:
                    _readerWriterLock.ExitUpgradeableReadLock();
                    _enteredLockType = LockTypes.None;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The null check makes a second Dispose do nothing. The finalizer is suppressed only after
        /// the lock has been released here.
        /// </summary>
        public void Dispose()
        {
            if (_readerWriterLock != null)
            {
                ExitLock();
                _readerWriterLock = null;
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Runs only if Dispose never ran, and releases any mode still recorded.
        /// </summary>
        ~ReaderWriterLockMgr()
        {
            if (_readerWriterLock != null)
            {
                ExitLock();
            }
        }
    }
}
