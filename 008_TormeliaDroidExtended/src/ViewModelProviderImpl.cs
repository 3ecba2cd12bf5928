/*
 * Keeps .NET view models in an AndroidX ViewModelStore under string keys. Each one is wrapped in a
 * holder that is itself an AndroidX ViewModel. The store's get, put and keys methods are called
 * through Java reflection, resolved once in the static constructor. When the store is cleared, the
 * holder runs the view model's destroy hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Lifecycle;
using Microsoft.Extensions.DependencyInjection;
using Tormelia.Core.Extended.ViewModels;
using Tormelia.Droid.Extended.Extensions;
using Object = Java.Lang.Object;
using ViewModel = AndroidX.Lifecycle.ViewModel;

namespace Tormelia.Droid.Extended
{
    public class ViewModelProviderImpl
    {
        private readonly ViewModelStore _store;

        public ViewModelProviderImpl(IViewModelStoreOwner storeOwner)
        {
            _store = storeOwner.ViewModelStore;
        }

        public T? Get<T>(string key) where T : class
        {
            // Returns null when the key holds nothing or holds a holder for a different T, since
            // the pattern needs the exact closed generic type.
            return GetInternal(key) is ViewModelHolder<T> viewModelHolder
                ? viewModelHolder.ViewModel
                : default;
        }

        public void Put<T>(string key, T viewModel) where T : class
        {
            // Each call wraps the view model in a new holder and stores it under the key,
            // replacing whatever the key held.
            PutInternal(key, new ViewModelHolder<T>(viewModel));
        }

        private Object? GetInternal(string key)
        {
            return GetMethod.Invoke(_store, new Java.Lang.String(key));
        }

        private void PutInternal(string key, Object? viewModelHolder)
        {
            PutMethod.Invoke(_store, new Java.Lang.String(key), viewModelHolder);
        }

        private string[] GetKeys()
        {
            return ((ICollection<string>) KeysMethod.Invoke(_store)!).ToArray();
        }

        private static readonly Java.Lang.Reflect.Method GetMethod;
        private static readonly Java.Lang.Reflect.Method PutMethod;
        private static readonly Java.Lang.Reflect.Method KeysMethod;

        /// <summary>
        /// Runs once per process. Setting Accessible lets the calls succeed even when those members
        /// are not public.
        /// </summary>
        static ViewModelProviderImpl()
        {
            var type = typeof(ViewModelStore).GetClass()!;

            GetMethod = type.GetDeclaredMethod("get", typeof(Java.Lang.String).GetClass())!;
            GetMethod.Accessible = true;

            PutMethod = type.GetDeclaredMethod("put", typeof(Java.Lang.String).GetClass(), typeof(ViewModel).GetClass())!;
            PutMethod.Accessible = true;

            KeysMethod = type.GetDeclaredMethod("keys")!;
            KeysMethod.Accessible = true;
        }

        private class ViewModelHolder<T> : ViewModel where T : class
        {
            /// <summary>
            /// The Android runtime uses this constructor to wrap an existing Java instance, and
            /// ViewModel is not set on this path.
            /// </summary>
            protected ViewModelHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public ViewModelHolder(T viewModel)
            {
                ViewModel = viewModel;
            }
            
            // ReSharper disable once MemberCanBePrivate.Local
            public T ViewModel { get; }

            /// <summary>
            /// The store calls this when it is cleared, for example when its owner finishes for
            /// good, and that is what ends a stored view model.
            /// </summary>
            protected override void OnCleared()
            {
                base.OnCleared();

                if (ViewModel is ILifecycleView lifecycleView)
                {
                    lifecycleView.OnDestroySetup();
                }
            }
        }
    }
}
