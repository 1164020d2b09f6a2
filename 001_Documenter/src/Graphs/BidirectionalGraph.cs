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
			HashSet<T> b = null;
			if (this.predecessors.ContainsKey(target)) {
				b = this.predecessors[target];
			} else {
				b = new HashSet<T>();
				this.predecessors.Add(target, b);
			}
			// HashSet drops a repeated edge, so adding the same link twice changes nothing.
			b.Add(source);
			if (this.successors.ContainsKey(source)) {
				b = this.successors[source];
			} else {
				b = new HashSet<T>();
				this.successors.Add(source, b);
			}
			b.Add(target);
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
