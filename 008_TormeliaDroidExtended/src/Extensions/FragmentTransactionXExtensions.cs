/*
 * Commits a fragment transaction either at once or when the given lifecycle next resumes.
 * CommitSafe commits immediately when the lifecycle is Initialized or at least Resumed; otherwise
 * it registers an observer that commits on the next resume and removes itself, or removes itself
 * without committing if destroy comes first. The callback's before and after hooks wrap every
 * commit.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using AndroidX.Fragment.App;
    using AndroidX.Lifecycle;

    public static class FragmentTransactionXExtensions
    {
        public static void CommitSafe(this FragmentTransaction self, Lifecycle lifecycle, IFragmentTransactionSafeCallback callback = null)
        {
            if (lifecycle.CurrentState == Lifecycle.State.Initialized)
            {
                callback?.BeforeCommit();
                self.Commit();
                callback?.AfterCommit();

                return;
            }

            if (lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Resumed))
            {
                callback?.BeforeCommit();
                self.Commit();
                callback?.AfterCommit();

                return;
            }

            // Reached for Created, Started and Destroyed; for Created or Started the observer
            // waits for the next resume.
            var observer = new TransactionLifecycleObserver(lifecycle, self, callback);
            lifecycle.AddObserver(observer);
        }

        class TransactionLifecycleObserver : Java.Lang.Object, ILifecycleObserver
        {
            private readonly Lifecycle _lifecycle;
            private readonly FragmentTransaction _transaction;
            private readonly IFragmentTransactionSafeCallback _callback;

            public TransactionLifecycleObserver(Lifecycle lifecycle, FragmentTransaction transaction, IFragmentTransactionSafeCallback callback)
            {
                this._lifecycle = lifecycle;
                this._transaction = transaction;
                this._callback = callback;
            }

            [Lifecycle.Event.OnResume]
            [Java.Interop.Export]
            public void OnResume()
            {
                // Removed before committing so the transaction is committed only once, even if the
                // lifecycle resumes again later.
                _lifecycle.RemoveObserver(this);

                _callback?.BeforeCommit();
                _transaction.Commit();
                _callback?.AfterCommit();
            }

            [Lifecycle.Event.OnDestroy]
            [Java.Interop.Export]
            public void OnDestroy()
            {
                _lifecycle.RemoveObserver(this);
            }
        }
    }
}
