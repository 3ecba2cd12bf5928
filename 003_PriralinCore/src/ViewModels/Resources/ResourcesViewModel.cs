/*
 * Loads the localized resource groups twice on creation, first from the repository's cache and
 * then from its regular fetch. Both commands push their result through OnResourceLoaded, which
 * replaces the group view models. OpenResource navigates to a chosen item.
 */
using Priralin.Core.Dto;
using Priralin.Core.Repositories;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Tormelia.Core.Extended.Extensions;
using System;
using System.Linq;
using System.Reactive;

namespace Priralin.Core.ViewModels.Resources;

public class ResourcesViewModel : BaseViewModel
{
    private readonly ResourceItemServices _resourceItemServices;
    private Dto.Resources? _currentResources;

    public ResourcesViewModel(
        IResourceRepository resourceRepository,
        ResourceItemServices resourceItemServices)
    {
        ResourceGroups = Array.Empty<ResourceGroupViewModel>();
        _resourceItemServices = resourceItemServices;

        Title = resourceItemServices.ResourcesLocalization.ResourceTitle;

        // The language is read each time the command runs, not once at construction.
        FetchCacheData = ReactiveCommand.CreateFromTask(() => resourceRepository.GetResourcesFromCacheAsync(LocaleUtil.GetLanguage()));
        FetchCacheData.Subscribe(OnResourceLoaded);

        FetchData = ReactiveCommand.CreateFromTask(() => resourceRepository.GetResourcesAsync(LocaleUtil.GetLanguage()));
        FetchData.Subscribe(OnResourceLoaded);

        OpenResource = ReactiveCommand.CreateFromTask<ResourceViewModel>(
            e => NavigationService.PushAsync(e));

        WireCommand(FetchCacheData, false, true);
        WireCommand(FetchData, false, true);
    }

    [Reactive]
    public ResourceGroupViewModel[] ResourceGroups { get; private set; }

    public ReactiveCommand<ResourceViewModel, Unit> OpenResource { get; }

    private ReactiveCommand<Unit, Dto.Resources> FetchCacheData { get; }
    private ReactiveCommand<Unit, Dto.Resources> FetchData { get; }

    protected override void OnCreate()
    {
        base.OnCreate();
        // The cached load starts before the fresh fetch; both results reach OnResourceLoaded, so
        // the groups on screen come from whichever result is handled last.
        FetchCacheData.SafeExecute();
        FetchData.SafeExecute();
    }
    
    private void OnResourceLoaded(Dto.Resources resources)
    {
        // Skips the rebuild when the incoming result equals the one already shown under the type's
        // == operator, so the bound collection is not replaced for no reason.
        if (_currentResources == resources) return;
                
        _currentResources = resources;
        // The whole array is replaced rather than edited, so the view sees one property change for
        // the new set of groups.
        ResourceGroups = resources.Groups
            .Select(e => new ResourceGroupViewModel(e, _resourceItemServices))
            .ToArray();
    }
}
