/*
 * Supplies the Android side of the shared application setup: dependency registrations, the mapping
 * of view models to activities, log sinks and how HTTP handlers are built. DroidApplication wraps
 * the Android Application context and creates one NavigationService up front. It then overrides
 * the base hooks that configure services, views, logging and networking. Registrations depend on
 * each other when they are resolved; the map implementation, for example, pulls the Context
 * singleton. The network hook swaps the default handler builder for a nested one built on
 * AndroidMessageHandler, and LinkerOverrides keeps a few calendar types referenced so the linker
 * does not strip them.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Net;
using Android.Runtime;
using Priralin.Core;
using Priralin.Core.Api;
using Priralin.Core.Localization;
using Priralin.Core.Navigation;
using Priralin.Core.Services;
using Priralin.Core.ViewModels;
using Priralin.Core.ViewModels.Resources;
using Priralin.Core.ViewModels.Settings;
using Priralin.Droid.Activities;
using Priralin.Droid.Activities.Resources;
using Priralin.Droid.Activities.Resources.Detail;
using Priralin.Droid.Activities.Settings;
using Priralin.Droid.Navigation;
using Priralin.Droid.Services;
using Priralin.Droid.Services.SmsVerification;
using Priralin.Gps;
using Priralin.Gps.Droid.Google;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.ApplicationModel;
using MapsExtended;
using MapsExtended.Google;
using Akavache.Sqlite3;
using Newtonsoft.Json;
using Serilog;
using Xamarin.Android.Net;
using SQLitePCL;
using Application = Android.App.Application;
using PreserveAttribute = Android.Runtime.PreserveAttribute;
using System.Net.Http;
using AndroidX.Lifecycle;
using AActivity = Android.App.Activity;
using Tormelia.Droid.Extended.RxPlatformExtensions;
using Tormelia.Core.Extended;
using Tormelia.Droid.Extended;
using Tormelia.Core.Extended.Extensions;
using Microsoft.Maui.ApplicationModel.Communication;
using Serilog.Events;

namespace Priralin.Droid
{
    /// <summary>
    /// Preserve on all members, together with the constructor calls in KeepMe, gives the linker
    /// direct references to these calendar types, so they survive trimming.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LinkerOverrides
    {
        public void KeepMe()
        {
            // ReSharper disable ObjectCreationAsStatement
            new System.Globalization.GregorianCalendar();
            new System.Globalization.PersianCalendar();
            new System.Globalization.UmAlQuraCalendar();
            new System.Globalization.ThaiBuddhistCalendar();
            // ReSharper restore ObjectCreationAsStatement
        }
    }

    public class DroidApplication : BaseApplication
    {
        /// <summary>
        /// Points at the app's private documents folder on Android and is computed once, when the
        /// object is constructed.
        /// </summary>
        public override string ContentRoot { get; } =
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

        private readonly Android.App.Application _context;
        private readonly INavigationService _navigationService;
        
        public DroidApplication(Android.App.Application context)
        {
            _context = context;
            // Created here rather than by the container, so this exact instance is the one
            // ConfigureServices registers.
            _navigationService = new NavigationService();
        }

        protected override string AppCenterSecretKey => "APP_CENTER_SECRET_PLACEHOLDER";

        /// <summary>
        /// Registrations.Start gets the SQLite provider initializer as a delegate and runs before
        /// base initialization; keep this order so storage is set up ahead of base startup.
        /// </summary>
        public override void InitializeFirstChance()
        {
            Registrations.Start(ApplicationName, SQLitePCL.Batteries_V2.Init);
            base.InitializeFirstChance();
        }

        protected override void StartAppCenter()
        {
            // When the key is empty, App Center is not started, so analytics and crash reporting
            // stay off.
            if (!string.IsNullOrEmpty(AppCenterSecretKey))
            {
                AppCenter.Start(AppCenterSecretKey, typeof(Analytics), typeof(Microsoft.AppCenter.Crashes.Android.Crashes));
            }
        }

        public override void ConfigureServices(HostBuilderContext context, IServiceCollection services)
        {
            // Registered before base so it already exists when base configuration runs; the TryAdd
            // calls after base only take effect if base has not registered the same interface.
            services.TryAddSingleton<IDeviceInfoExtended, DeviceInfoExtended>();
            base.ConfigureServices(context, services);
            // Exposes the Android Application as Context; the MapCompactImpl factory below
            // resolves it from the same container when IMap is first requested.
            services.AddSingleton<Context>(_context);

            services.TryAddSingleton<IRegistrationPermissions, RegistrationPermissions>();
            services.TryAddSingleton<IGpsManager, GpsManagerGoogle>();
            services.ReplaceService<IMap>(
                (sp) => new MapCompactImpl(sp.GetRequiredService<Context>()),
                ServiceLifetime.Singleton);
            // Add, not TryAdd: this instance is appended even if base registered a navigation
            // service, and the container resolves the last registration when a single service is
            // requested.
            services.Add(ServiceDescriptor.Singleton(typeof(INavigationService), _navigationService));
            services.TryAddSingleton<ICoordinateServiceLocalization, CoordinateServiceLocalization>();
            services.TryAddSingleton<IApplicationLocalization, ApplicationLocalization>();
            services.TryAddSingleton<IResourcesLocalization, ResourcesLocalization>();
            services.TryAddSingleton<IToastService, ToastService>();
            services.TryAddSingleton<IDialogService, DialogService>();
            services.TryAddSingleton<ISmsVerificationCodeService, SmsVerificationCodeService>();
            // The factory returns the MAUI default dialer, which relies on Platform.Init having
            // run in the native application class.
            services.TryAddSingleton<IPhoneDialer>((_) => PhoneDialer.Default);
        }

        protected override void RegisterViews()
        {
            // WebView
            ViewResolver.RegisterActivity<WebViewViewModel, WebViewActivity>();
            
            // Settings
            ViewResolver.RegisterActivity<SettingsViewModel, SettingsActivity>();
            ViewResolver.RegisterActivity<EmergencyNumbersViewModel, EmergencyNumbersActivity>();
            ViewResolver.RegisterActivity<ConsentViewModel, ConsentActivity>();

            // Resources
            ViewResolver.RegisterActivity<ResourcesViewModel, ResourcesActivity>();
            ViewResolver.RegisterActivity<ResourceViewModel, ResourceActivity>();
        }

        protected override void ConfigureLogging(LoggerConfiguration loggerConfiguration)
        {
            // Both sinks accept every level from Verbose up; only the debug output also includes
            // the logger's SourceContext.
            loggerConfiguration
                .WriteTo.AndroidLog(LogEventLevel.Verbose, "[{Level}] {Message:l}{NewLine:l}{Exception:l}")
                .WriteTo.Debug(LogEventLevel.Verbose, "[{Level}] ({SourceContext:l}) {Message:l}{NewLine:l}{Exception:l}");
        }

        protected override void RegisterNetworkServices(IServiceCollection services, IApiConfiguration apiConfiguration)
        {
            base.RegisterNetworkServices(services, apiConfiguration);

            //we need to add CustomHttpClientHandler to resolve problem, see: https://github.com/xamarin/Xamarin.Android/issues/6786
            services.RemoveAll<HttpMessageHandlerBuilder>();
            services.TryAddTransient<HttpMessageHandlerBuilder, CustomHttpHandler>();
        }

        /// <summary>
        /// Minimal builder: the primary handler defaults to AndroidMessageHandler, and Build uses
        /// the base pipeline helper to chain AdditionalHandlers in front of it, so the last handler
        /// in the list wraps the primary one directly.
        /// </summary>
        private class CustomHttpHandler : HttpMessageHandlerBuilder
        {
            private string _name;

            public override HttpMessageHandler PrimaryHandler { get; set; } = new AndroidMessageHandler();

            public override IList<DelegatingHandler> AdditionalHandlers { get; } = new List<DelegatingHandler>();

            public CustomHttpHandler(IServiceProvider services)
            {
                Services = services;
            }
            public override string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    // Null names are rejected; until a name is set, the getter returns null.
                    _name = value ?? throw new ArgumentNullException(nameof(value));
                }
            }

            public override IServiceProvider Services { get; }

            public override HttpMessageHandler Build()
            {
                return CreateHandlerPipeline(PrimaryHandler, AdditionalHandlers);
            }
        }
    }
}
