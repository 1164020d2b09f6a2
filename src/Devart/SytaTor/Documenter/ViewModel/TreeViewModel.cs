/*
 * Holds the cover-page node and the servers-page node; Servers returns the servers page's child
 * nodes, so ServersPage must be set first.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.Documenter.ViewModel
{
		public class TreeViewModel
		{
			public TreeNodeViewModel CoverPage { get; set; }
			public TreeNodeViewModel ServersPage { get; set; }

			public IEnumerable<TreeNodeViewModel> Servers
			{
				get { return ServersPage.Nodes; }
			}
		}
	}
