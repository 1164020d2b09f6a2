using System.Collections.Generic;

namespace Graphs {
	/// <summary>
	/// Stores each edge twice, once per direction, so both "what uses X" and "what X uses" are
	/// dictionary lookups; the two maps must be kept in step.
	/// </summary>
	internal class BidirectionalGraph<T> {
		private Dictionary<T, HashSet<T>> predecessors;
		private Dictionary<T, HashSet<T>> successors;

		public BidirectionalGraph() {
			this.predecessors = new Dictionary<T, HashSet<T>>();
			this.successors = new Dictionary<T, HashSet<T>>();
		}

		public void AddEdge(T source, T target) {
			HashSet<T> adjacent = null;
			if (this.predecessors.ContainsKey(target)) {
				adjacent = this.predecessors[target];
			} else {
				adjacent = new HashSet<T>();
				this.predecessors.Add(target, adjacent);
			}
			// HashSet drops a repeated edge, so adding the same link twice changes nothing.
			adjacent.Add(source);
			if (this.successors.ContainsKey(source)) {
				adjacent = this.successors[source];
			} else {
				adjacent = new HashSet<T>();
				this.successors.Add(source, adjacent);
			}
			adjacent.Add(target);
		}

		public void Clear() {
			this.predecessors.Clear();
			this.successors.Clear();
		}

		public IEnumerable<T> Predecessors(T vertex) {
			if (this.predecessors.ContainsKey(vertex)) {
				return this.predecessors[vertex];
			}
			// An unknown vertex yields an empty sequence rather than throwing.
			return new List<T>();
		}

		public IEnumerable<T> Successors(T vertex) {
			if (this.successors.ContainsKey(vertex)) {
				return this.successors[vertex];
			}
			return new List<T>();
		}
	}
}
