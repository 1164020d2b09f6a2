/*
 * Supplies link paths for resource names and documentation models in HTML.
 */
using Devart.SytaTor.Documenter;

namespace Documenter.Html {
    internal interface ILinkResolver {

        string GetResourcePath(ResourceType type, string name);

        string GetModelPath(IDocModel model);
    }
}
