/*
 * A named List of CategoryVM items that adds no members of its own.
 */
using System.Collections.Generic;
using iBardWpfClient.ViewModels.Items.Menu;

namespace iBardWpfClient.ViewModels.Helpers.Collections
{
    public class Categories : List<iBardWpfClient.ViewModels.Items.Menu.CategoryVM>
    {
    }
}
