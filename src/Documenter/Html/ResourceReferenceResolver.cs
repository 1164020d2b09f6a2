/*
 * Builds relative paths for resources and model pages under an optional base path. Models
 * registered with RegisterReference use their stored reference, while others get a uid from
 * UidHelper. Both kinds go through BuildPath as ResourceType.Ref.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Drawing;

using Devart.SytaTor.Documenter;

namespace Documenter.Html
{
    internal class ResourceReferenceResolver : ILinkResolver
    {
        /// <summary>
        /// Maps models to the references stored by RegisterReference; GetReference looks them up
        /// here before falling back to a generated uid.
        /// </summary>
        private Dictionary<IDocModel, string> references = new Dictionary<IDocModel, string>(20);

        private string basePath;

        [global::System.Runtime.CompilerServices.SpecialName]
        public string GetBasePath() => basePath;

        [global::System.Runtime.CompilerServices.SpecialName]
        public void SetBasePath(string value) => this.basePath = value;

        public string GetReference(IDocModel model)
        {
            if (references.TryGetValue(model, out var value))
            {
                return BuildPath(ResourceType.Ref, value);
            }
            return BuildPath(ResourceType.Ref, UidHelper.CreateUid(model));
        }

        /// <summary>
        /// Ref, and any type not listed, gets no folder. For example, base path "out", Image and
        /// "a.png" give "out/images/a.png"; with no base path, a Ref named "x" stays "x".
        /// </summary>
        public string BuildPath(ResourceType resourceType, string name)
        {
            string folder = string.Empty;
            switch (resourceType)
            {
                case ResourceType.Script:
                    folder = "scripts";
                    break;
                case ResourceType.Style:
                    folder = "styles";
                    break;
                case ResourceType.Image:
                    folder = "images";
                    break;
            }
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(GetBasePath()))
            {
                stringBuilder.Append(GetBasePath()).Append("/");
            }
            if (!string.IsNullOrEmpty(folder))
            {
                stringBuilder.Append(folder).Append("/");
            }
            stringBuilder.Append(name);
            return stringBuilder.ToString();
        }

        string ILinkResolver.GetResourcePath(ResourceType type, string name) => BuildPath(type, name);

        string ILinkResolver.GetModelPath(IDocModel model) => GetReference(model);

        /// <summary>
        /// Uses Dictionary.Add, so registering the same model twice throws ArgumentException.
        /// </summary>
        public void RegisterReference(IDocModel model, string reference)
        {
            references.Add(model, reference);
        }
    }
}
