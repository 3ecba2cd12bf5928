/*
 * Wraps one resource group for display, turning its resources into item view models sorted by
 * their Order value and converting the group's icon for the view.
 */
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Services;
using System.Linq;

namespace Priralin.Core.ViewModels.Resources;

public class ResourceGroupViewModel: BaseViewModel
{
    public ResourceGroupViewModel(
        ResourceGroup resourceGroup,
        ResourceItemServices resourceItemServices)
    {
        // The array is built once here and is not rebuilt if the group changes later.
        Items = resourceGroup.Resources
            .OrderBy(e => e.Order)
            .Select(e => new ResourceViewModel(e, resourceItemServices))
            .ToArray();
            
        Name = resourceGroup.Name;
        Description = resourceGroup.Description;
        Icon = resourceGroup.Icon.ToResourceIcon();
    }
        
    public ResourceViewModel[] Items { get; }
    public string Name { get; }
    public string Description { get; }
    public string Icon { get; }
}
