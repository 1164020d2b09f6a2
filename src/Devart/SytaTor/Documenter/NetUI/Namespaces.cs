// Namespaces that the Oracle documenter's files import and that hold none of its types.
namespace Devart.SytaTor.Documenter.NetUI
{
}
