/*
 * Turns a list of DocModel objects into a summary table. Each model marked Included, or every
 * model when IncludeAll is set, is copied into a small ModelNode. The copy carries the model's
 * name, a "Model" name property and, if present, its Description member. The copies then go to a
 * TableBuilder, together with the link resolver and the description column header. List must be
 * set before HasItems or Build is called.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Documenter;

namespace Documenter.Html {

	internal class ModelListBuilder : IElementBuilder {
		#region Properties

		private ILinkResolver renderContext;
		private bool includeAll;
		private string headerTitle;
		private string descriptionColumn;
		private IEnumerable<object> list;

		public ILinkResolver GetRenderContext() {
			return renderContext;
		}

		public void SetRenderContext(ILinkResolver value) {
			renderContext = value;
		}

		public bool GetIncludeAll() {
			return includeAll;
		}

		public void SetIncludeAll(bool value) {
			includeAll = value;
		}

		public string GetHeaderTitle() {
			return headerTitle;
		}

		public void SetHeaderTitle(string value) {
			headerTitle = value;
		}

		public string GetDescriptionColumn() {
			return descriptionColumn;
		}

		public void SetDescriptionColumn(string value) {
			descriptionColumn = value;
		}

		public IEnumerable<object> List {
			get { return list; }
			set { list = value; }
		}

		#endregion Properties

		#region ctor

		public ModelListBuilder() {
			SetDescriptionColumn(DocumenterSR.DescriptionColumn);
		}

		public bool HasItems() {
			// Reads only the first element, so a lazy sequence is not fully enumerated.
			var model = List.FirstOrDefault();
			return model != null;
		}

		#endregion ctor

		#region Build

		public void Build(TextWriter writer) {
			var listIncludedModels = new List<DocModel>(5);

			// Every element of List is cast to DocModel, so any other element type throws here.
			foreach(DocModel clsroot in List) {
				var included = clsroot.Included || GetIncludeAll();
				if(included) {

					var m = new ModelNode(clsroot.ObjectType);

					// The node takes the source model's hash code, so it hashes like the model it
					// was built from.
					m.SetHashCodeValue(clsroot.GetHashCode());
					m.Name = clsroot.Name;

					var nameProperty = new Property("Model", clsroot, PresentationType.Property, true, DocumenterSR.NameProperty);
					m.AddProperty(nameProperty);

					// Description is copied only when the model has that member. Models without it
					// get no description value.
					var descrMember = clsroot.GetMember("Description");
					if (descrMember != null) {
						m.AddMember(descrMember);
					}

					listIncludedModels.Add(m);
				}
			}

			// The TableBuilder gets the same IncludeAll flag that was used for filtering above.
			TableBuilder builder = new TableBuilder(GetIncludeAll()) {
				List = listIncludedModels
			};
			builder.SetLinkResolver(GetRenderContext());
			builder.SetDescriptionColumn(GetDescriptionColumn());

			builder.Build(writer);
		}

		#endregion Build

		/// <summary>
		/// Lightweight copy of a DocModel whose GetHashCode returns a value set from outside rather
		/// than its own.
		/// </summary>
		private class ModelNode : DocModel {
			private int hashCodeValue;

			public ModelNode (string objectType) : base(objectType) {
			}

			public int GetHashCodeValue() {
				return hashCodeValue;
			}

			public void SetHashCodeValue(int value) {
				hashCodeValue = value;
			}

			public override int GetHashCode() {
				return GetHashCodeValue();
			}
		}
	}
}
