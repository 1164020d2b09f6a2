/*
 * Stores a dependency graph in two indexes kept in step: for each object, the set it depends on
 * and the set that uses it. Sets drop duplicate edges, and queries on unknown objects return empty
 * sequences.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Documenter
{
    public class DependencyCollection<T>
    {
        Dictionary<T, HashSet<T>> DependsOnList;

        Dictionary<T, HashSet<T>> UsedByList;

        public DependencyCollection()
        {
            DependsOnList = new Dictionary<T, HashSet<T>>();
            UsedByList = new Dictionary<T, HashSet<T>>();
        }

        /// <summary>
        /// Adding A as the source for B records that B depends on A and that A is used by B. Adding
        /// the same pair again changes nothing.
        /// </summary>
        public void Add(T sourceObject, T dependentObject)
        {
            HashSet<T> dependsOn = null;
            if (DependsOnList.ContainsKey(dependentObject))
            {
                dependsOn = DependsOnList[dependentObject];
            }
            else
            {
                dependsOn = new HashSet<T>();
                DependsOnList.Add(dependentObject, dependsOn);
            }
            dependsOn.Add(sourceObject);

            HashSet<T> usedBy = null;
            if (UsedByList.ContainsKey(sourceObject))
            {
                usedBy = UsedByList[sourceObject];
            }
            else 
            {
                usedBy = new HashSet<T>();
                UsedByList.Add(sourceObject, usedBy);
            }
            usedBy.Add(dependentObject);
        }

        public void Clear()
        {
			DependsOnList.Clear();
			UsedByList.Clear();
        }

        /// <summary>
        /// Returns the stored set itself, not a copy.
        /// </summary>
        public IEnumerable<T> DependsOn(T obj)
        {
            if (DependsOnList.ContainsKey(obj))
            {
                return DependsOnList[obj];
            }
            return Enumerable.Empty<T>();
        }

        public IEnumerable<T> UsedBy(T obj)
        {
            if (UsedByList.ContainsKey(obj))
            {
                return UsedByList[obj];
            }
            return Enumerable.Empty<T>();
        }
    }
}
