/*
 * Holds child document models in one member property stored under the collection's own Name.
 * AddObjects sets each model's Owner to this collection and wraps the models in a plain or
 * includable property. Objects, ObjectsCount, enumeration and TryGetObjects read back through that
 * property and see an empty sequence when it is absent. ReplaceObject swaps one child at the same
 * position, either editing a writable list in place or storing an edited copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Documenter
{
  public class DocModelCollection : DocModel, IDocModelCollection
  {
    public DocModelCollection()
      : base("List")
    {
    }

    #region IDocModelCollection

    public int ObjectsCount
    {
      get
      {
        return this.Objects.Count();
      }
    }

    public IEnumerable<IDocModel> Objects
    {
      get
      {
        IProperty prop = GetMember(Name);

        if (prop == null)
        {
          return Enumerable.Empty<IDocModel>();
        }

        return (IEnumerable<IDocModel>)prop.Value;
      }
    }

    public bool TryGetObjects(string name, out DocModel model)
    {
      foreach (IDocModel m in this.Objects)
      {
        // Ordinal, case-sensitive match; the first child with that name is returned, cast to
        // DocModel.
        if (string.Equals(m.Name, name, StringComparison.Ordinal))
        {
          model = (DocModel)m;
          return true;
        }
      }

      model = null;
      return false;
    }

    public void AddObjects(
      IEnumerable<IDocModel> models,
      string displayName,
      PresentationType presentationType = PresentationType.ListOfIncluded,
      bool isIncludableObjects = false)
    {
      foreach (IDocModel m in models)
      {
        // Setting Owner links each child into the chain that UidHelper.CreateUid walks to build
        // its dotted identifier.
        m.GetProperty("Owner").Value = this;
      }

      Property prop = null;

      if (isIncludableObjects)
      {
        prop = new IncludableProperty(this.Name, models, presentationType, displayName);
      }
      else
      {
        prop = new Property(this.Name, models, presentationType, displayName);
      }

      AddMember(prop);
    }

    public void ReplaceObject(IDocModel model, IDocModel newmodel)
    {
      IProperty prop = GetMember(Name);

      if (prop == null)
      {
        throw new InvalidOperationException();
      }

      IList<IDocModel> list = prop.Value as IList<IDocModel>;

      if (list != null && !list.IsReadOnly)
      {
        int index = list.IndexOf(model);

        // A model that is not in the list leaves everything unchanged. For example, children A, B,
        // C with B replaced by D become A, D, C, and B's Owner is cleared.
        if (index != -1)
        {
          model.GetProperty("Owner").Value = null;
          list.RemoveAt(index);

          newmodel.GetProperty("Owner").Value = this;
          list.Insert(index, newmodel);
        }
      }
      else
      {
        IEnumerable<IDocModel> models = prop.Value as IEnumerable<IDocModel>;
        if (models == null)
        {
          throw new InvalidOperationException();
        }

        // Read-only lists and other sequences are copied, edited and written back as a new List.
        list = new List<IDocModel>(models);
        int index = list.IndexOf(model);

        if (index != -1)
        {
          model.GetProperty("Owner").Value = null;
          list.RemoveAt(index);

          newmodel.GetProperty("Owner").Value = this;
          list.Insert(index, newmodel);

          prop.Value = list;
        }
      }
    }

    #endregion IDocModelCollection

    public IEnumerator<IDocModel> GetEnumerator()
    {
      return this.Objects.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.Objects.GetEnumerator();
    }

    public override int GetHashCode()
    {
      // Collections with the same non-empty Name hash alike, and so get the same ModelKey in the
      // HTML bindings.
      if (string.IsNullOrEmpty(this.Name))
      {
        return base.GetHashCode();
      }

      return this.Name.GetHashCode();
    }
  }
}
