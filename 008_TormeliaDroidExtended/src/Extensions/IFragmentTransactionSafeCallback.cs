namespace Tormelia.Droid.Extended.Extensions
{
    /// <summary>
    /// Called around a fragment commit that may have been deferred until the host resumes.
    /// </summary>
    public interface IFragmentTransactionSafeCallback
    {
        void BeforeCommit();

        void AfterCommit();
    }
}
