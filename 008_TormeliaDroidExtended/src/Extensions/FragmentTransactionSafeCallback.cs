/*
 * Adapts two optional actions to the callback interface that a safe fragment commit calls just
 * before and just after committing; a null action is skipped.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using System;

    public class FragmentTransactionSafeCallback : IFragmentTransactionSafeCallback
    {
        private readonly Action _beforeCommit;
        private readonly Action _afterCommit;

        public FragmentTransactionSafeCallback(Action beforeCommit, Action afterCommit)
        {
            _beforeCommit = beforeCommit;
            _afterCommit = afterCommit;
        }

        public void BeforeCommit()
        {
            _beforeCommit?.Invoke();
        }

        public void AfterCommit()
        {
            _afterCommit?.Invoke();
        }
    }
}
