/*
 * Builds and parses dotted path identifiers for document models. CreateUid lists the Owner chain
 * from the outermost owner down to the model and writes each entry as ObjectType[Name], joined by
 * dots. ParseUid reads every Type[Name] pair back in order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.SytaTor.Documenter
{
  public class UidHelper
  {
    public static string CreateUid(IDocModel model)
    {
      List<IDocModel> models = new List<IDocModel>();
      IDocModel current;

      for (current = model; current.Owner != null; current = current.Owner)
      {
        // Inserting at 0 keeps the outermost owner first, so types A, B, C named a, b, c give
        // "A[a].B[b].C[c]".
        models.Insert(0, current.Owner);
      }
      models.Add(model);

      StringBuilder sb = new StringBuilder(10);

      foreach (IDocModel m in models)
      {
        sb.AppendFormat("{0}[{1}].", m.ObjectType, m.Name);
      }

      // remove trailing dot
      sb.Remove(sb.Length - 1, 1);

      return sb.ToString();
    }

    public static List<Tuple<string, string>> ParseUid(string uid)
    {
      Regex regex = new Regex(@"(?<name>[^\[.]*)\[(?<value>[^\[]*)\]");
      Match match = regex.Match(uid);
      List<Tuple<string, string>> result = new List<Tuple<string, string>>(3);

      while (match.Success)
      {
        result.Add(new Tuple<string, string>(match.Groups["name"].Value, match.Groups["value"].Value));

        match = match.NextMatch();
      }

      return result;
    }
  }
}
