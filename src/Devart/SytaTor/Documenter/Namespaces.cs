// Namespaces of the documenter that its files import and that hold none of its types.
namespace Devart.SytaTor.Documenter.Core
{
}

namespace Devart.SytaTor.Documenter.Common
{
}

namespace Devart.SytaTor.Documenter.Properties
{
}

namespace Devart.SytaTor.Documenter.Resources
{
}

namespace Devart.SytaTor.Documenter.BindingFabric.Helpers
{
}

namespace Devart.SytaTor.Documenter.Converters
{
}

namespace Devart.SytaTor.Documenter.ViewModel.Data
{
}
