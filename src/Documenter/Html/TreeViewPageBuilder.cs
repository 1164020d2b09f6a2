/*
 * Builds the navigation tree page. The HTML holds script and style references, a search box, an
 * Expand/Collapse dropdown and an empty #tree div. While writing the script references, it also
 * creates treeview-data.js under the output directory. That file holds a jQuery ready handler that
 * defines the node data as a JSON array and starts the treeview, followed by the embedded tree.js
 * script. The JSON tree is built by mutually recursive writers that walk servers, their included
 * collections and their objects. All setters must be called before Build, because the resolver,
 * image provider, generation model, servers and output directory are used without null checks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;
using Devart.Shell;
using Newtonsoft.Json;
using Tuple = System.Tuple<string, string>;

namespace Documenter.Html {
	internal class TreeViewPageBuilder : IElementBuilder {
		#region Properties

		private IHtmlImageProvider imageProvider;
		private ResourceReferenceResolver resourceResolver;
		private GenerationModel generationModel;
		private DocModelCollection servers;
		private string linkTarget;
		private string outputDirectory;
		private string mainStyleName;

		public IHtmlImageProvider GetImageProvider() {
			return imageProvider;
		}

		public void SetImageProvider(IHtmlImageProvider value) {
			imageProvider = value;
		}

		public ResourceReferenceResolver GetResourceResolver() {
			return resourceResolver;
		}

		public void SetResourceResolver(ResourceReferenceResolver value) {
			resourceResolver = value;
		}

		public GenerationModel GetGenerationModel() {
			return generationModel;
		}

		public void SetGenerationModel(GenerationModel value) {
			generationModel = value;
		}

		public DocModelCollection Servers {
			get { return servers; }
			set { servers = value; }
		}

		public string GetLinkTarget() {
			return linkTarget;
		}

		public void SetLinkTarget(string value) {
			linkTarget = value;
		}

		public string GetOutputDirectory() {
			return outputDirectory;
		}

		public void SetOutputDirectory(string value) {
			outputDirectory = value;
		}

		public string GetMainStyleName() {
			return mainStyleName;
		}

		public void SetMainStyleName(string value) {
			mainStyleName = value;
		}

		#endregion Properties

		#region Treeview.html

		public void Build(TextWriter writer) {
			using(var w = HtmlWriterExtensions.CreateHtmlWriter(writer)) {
				// WriteLineNoTabs keeps the doctype unindented at the very start of the document.
				w.WriteLineNoTabs("<!DOCTYPE HTML>");
				w.WriteOpenTagWithAttribute("html", "lang", "en");
				w.WriteFullBeginTag("head");
				w.Indent++;
				w.WriteLine();

				w.WriteBeginTag("meta");
				w.WriteAttribute("http-equiv", "content-type");
				w.WriteAttribute("content", "text/html;charset=utf-8");
				w.WriteLine(" />");

				w.WriteFullBeginTag("title");
				w.WriteEncodedText("Tree");
				w.WriteEndTag("title");
				w.WriteLine();

				WriteScriptTags(w);

				WriteStyleRef(w);

				w.Indent--;
				w.WriteEndTag("head");
				w.WriteLine();

				// Trial copies of the product put a "watermark" class on the body.
				if(ServiceManager.Shell.ProductInfo.IsTrial())
					w.WriteOpenTagWithClass("body", "watermark");
				else
					w.WriteFullBeginTag("body");
				w.WriteLine();

				w.Indent++;

				// action btn group
				w.WriteOpenTagWithClass("div", "input-group");
				w.Indent++;

				// search input
				w.WriteOpenTagWithAttributes("input", new Tuple("type", "text"),
					new Tuple("id", "input-search"),
					new Tuple("class", "form-control"),
					new Tuple("placeholder", DocumenterSR.SearchFor));

				// buttons group
				w.WriteOpenTagWithClass("div", "input-group-btn");
				w.Indent++;

				// action btn
				w.WriteOpenTagWithAttributes("button", new Tuple("type", "button"),
					new Tuple("class", "btn btn-default"),
					new Tuple("data-toggle", "dropdown"));
				w.Indent++;

				w.WriteSelfClosingTag("span", new Tuple("class", "icon-actions icon-small actions-btn-span"));

				w.Indent--;
				w.WriteEndTag("button");
				w.WriteLine();

				// dropdown-menu
				w.WriteOpenTagWithClass("ul", "dropdown-menu dropdown-menu-right");
				w.Indent++;

				// btn expand
				w.WriteFullBeginTag("li");
				w.WriteBeginTag("a");
				w.WriteAttribute("id", "btn-expand-nodes");
				w.WriteAttribute("href", "#");
				w.Write(">");
				// The localized Expand and Collapse labels are written raw, without HTML encoding.
				w.Write(DocumenterSR.Expand);
				w.WriteEndTag("a");
				w.WriteEndTag("li");
				w.WriteLine();

				// separator
				w.WriteOpenTagWithAttributes("li", new Tuple("role", "separator"),
					new Tuple("class", "divider"));

				// btn collapse
				w.WriteFullBeginTag("li");
				w.WriteBeginTag("a");
				w.WriteAttribute("id", "btn-collapse-nodes");
				w.WriteAttribute("href", "#");
				w.Write(">");
				w.Write(DocumenterSR.Collapse);
				w.WriteEndTag("a");
				w.WriteEndTag("li");
				w.WriteLine();

				w.Indent--;
				w.WriteEndTag("ul");
				w.WriteLine();
				w.Indent--;
				w.WriteEndTag("div");
				w.WriteLine();
				w.Indent--;
				w.WriteEndTag("div");
				w.WriteLine();

				// tree div
				w.WriteBeginTag("div");
				w.WriteAttribute("id", "tree");
				w.WriteLine(" />");

				w.Indent--;
				w.WriteEndTag("body");
				w.WriteLine();
				w.WriteEndTag("html");
			}
		}

		private void WriteScriptTags(HtmlTextWriter writer) {
			string path = null;
			// jQuery comes first because Bootstrap and the treeview plugin are jQuery plugins that
			// need it loaded already.
			foreach(var fileName in new[] { "jquery-1.12.0.min.js", "bootstrap.min.js", "clipboard.min.js", "bootstrap-treeview.js" }) {
				path = GetResourceResolver().BuildPath(ResourceType.Script, fileName);
				writer.WriteScriptReference(path);
			}

			// The same relative path is used twice: once joined with the output directory to write
			// the file, and once as the script's src.
			path = GetResourceResolver().BuildPath(ResourceType.Script, "treeview-data.js");
			WriteDataJs(path);
			writer.WriteScriptReference(path);
		}

		private void WriteStyleRef(HtmlTextWriter writer) {
			// Sheets are listed in cascade order, so main.css, linked last, overrides
			// equal-specificity rules from the two before it.
			writer.WriteStylesheetReference(GetResourceResolver().BuildPath(ResourceType.Style, GetMainStyleName()));
			writer.WriteStylesheetReference(GetResourceResolver().BuildPath(ResourceType.Style, "bootstrap-treeview.css"));
			writer.WriteStylesheetReference(GetResourceResolver().BuildPath(ResourceType.Style, "main.css"));
		}

		#endregion Treeview.html.

		#region Tree.js

		private void WriteDataJs(string p) {
			// File.CreateText overwrites any treeview-data.js left from an earlier run.
			using(var sw = File.CreateText(Path.Combine(GetOutputDirectory(), p))) {
				sw.Write("$(document).ready(function () {");
				sw.WriteLine();
				sw.Write("var data = ");

				// The JSON array is written straight into the file after "var data = ", so the
				// data is a JavaScript literal.
				CreateTreeViewNodes_Via_Json(sw);

				sw.WriteLine(';');
				sw.Write("$('#tree').treeview({");
				// levels sets how many tree levels start expanded. The icon paths are relative to
				// the page, not built through the resolver.
				sw.Write("levels: 3,");
				sw.Write("data: data,");
				sw.Write("enableLinks: true,");
				sw.Write("injectStyle: false,");
				sw.Write("highlightSelected: true,");
				sw.Write("collapseIcon: 'images/tree-node-expanded.svg',");
				sw.Write("expandIcon: 'images/tree-node-collapsed.svg'");
				sw.WriteLine("});");
				sw.Write("});");
				sw.WriteLine();

				// GetManifestResourceStream returns null when no resource has this name, and the
				// StreamReader then throws. The script is appended after the ready handler in the
				// same file.
				var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SytaTor.Documenter.Html.Scripts.Design.tree.js");
				using(stream) {
					var reader = new StreamReader(stream);
					sw.Write(reader.ReadToEnd());
				}
			}
		}

		private void CreateTreeViewNodes_Via_Json(StreamWriter writer) {

			// The JSON writer is not disposed; with default settings, disposing it would close the
			// StreamWriter that the lines after the array still need.
			var jsonWriter = new JsonTextWriter(writer);

			jsonWriter.WriteStartArray();

			// The generation model node appears only when it is marked included.
			if(GetGenerationModel().Included) {
				jsonWriter.WriteStartObject();
				WriteJsonNodeHeaderProps(jsonWriter, GetGenerationModel());
				jsonWriter.WriteEndObject();
			}

			// The servers collection is always its own top-level node, and each included server
			// follows as a sibling, not a child. Two included servers give [generation?, servers,
			// server1, server2].
			jsonWriter.WriteStartObject();
			WriteJsonNodeHeaderProps(jsonWriter, Servers);
			jsonWriter.WriteEndObject();

			foreach(DocModel server in Servers) {
				if(server.Included) {
					jsonWriter.WriteStartObject();
					WriteJsonNodeHeaderProps(jsonWriter, server);
					WriteCollectionNode_Via_Json(jsonWriter, server.GetIncludedCollections());
					jsonWriter.WriteEndObject();
				}
			}

			jsonWriter.WriteEndArray();
		}

		/// <summary>
		/// Every node gets text, href and target. The icon property is written only when the image
		/// provider has an image for the object type, and then as a resolved image path.
		/// </summary>
		private void WriteJsonNodeHeaderProps (JsonTextWriter writer, IDocModel item) {
			writer.WritePropertyName("text");
			writer.WriteValue(item.DisplayName);

			var icon = GetImageProvider().GetImage(item.ObjectType);
			if(!string.IsNullOrEmpty(icon)) {
				writer.WritePropertyName("icon");
				writer.WriteValue(GetResourceResolver().BuildPath(ResourceType.Image, icon));
			}

			writer.WritePropertyName("href");
			writer.WriteValue(GetResourceResolver().GetReference(item));

			writer.WritePropertyName("target");
			writer.WriteValue(GetLinkTarget());
		}

		/// <summary>
		/// Returns before writing "nodes" when the sequence is empty, so the node is written as a
		/// leaf with no child array.
		/// </summary>
		private void WriteChildNodesJson (JsonTextWriter writer, IEnumerable<IDocModel> objects) {
			if(!objects.Any())
				return;

			writer.WritePropertyName("nodes");
			writer.WriteStartArray();
			foreach(var model in objects) {
				writer.WriteStartObject();
				WriteJsonNodeHeaderProps(writer, model);
				WriteCollectionNode_Via_Json(writer, model.GetIncludedCollections());
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}

		/// <summary>
		/// Each collection with objects lists those objects, and each object in turn lists its own
		/// collections through WriteChildNodesJson. A collection with no objects recurses into its
		/// sub-collections instead.
		/// </summary>
		private void WriteCollectionNode_Via_Json (JsonTextWriter writer, IEnumerable<IDocModelCollection> classifiers) {
			if(!classifiers.Any())
				return;

			writer.WritePropertyName("nodes");
			writer.WriteStartArray();
			foreach(var classifier in classifiers) {
				writer.WriteStartObject();
				WriteJsonNodeHeaderProps(writer, classifier);
				if(classifier.ObjectsCount > 0)
					WriteChildNodesJson(writer, classifier.GetIncludedObjects());
				else
					WriteCollectionNode_Via_Json(writer, classifier.GetIncludedCollections());
				writer.WriteEndObject();
			}
			writer.WriteEndArray();
		}

		#endregion Tree.js
	}
}
