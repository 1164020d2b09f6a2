/*
 * Stand-in for the bootstrap-treeview plugin (own code, not bootstrap-treeview).
 * $(element).treeview(options) draws options.data, an array of nodes
 *   { text, icon, href, target, nodes: [...] }
 * (written by TreeViewPageBuilder into scripts/treeview-data.js) as nested lists:
 *   li.node-tree > div.node-row > (toggle icon, node icon, a.node-text | span.node-text)
 *                > ul.node-children
 * Options used by the documenter: levels (nodes above this depth start open), enableLinks
 * (the text is a link to href in frame target), highlightSelected, expandIcon / collapseIcon
 * (image paths, or CSS classes when there is no "/" or "."), injectStyle (ignored: the style is
 * styles/bootstrap-treeview.css). Node text is set as text, never as HTML.
 * Methods, called as $(element).treeview('name', [arguments]):
 *   expandAll(), collapseAll(), clearSearch(),
 *   search(pattern, { ignoreCase, exactMatch, revealResults, filter }) -> matching node count;
 *   filter: true hides every node that neither matches nor leads to a match.
 */
(function ($, document) {
	'use strict';

	var defaults = {
		data: [],
		levels: 2,
		enableLinks: false,
		highlightSelected: true,
		expandIcon: '',
		collapseIcon: ''
	};

	function makeIcon(value, className) {
		var icon;
		if (value && /[\/.]/.test(value)) {
			icon = document.createElement('img');
			icon.src = value;
			icon.alt = '';
			icon.className = className;
		} else {
			icon = document.createElement('span');
			icon.className = className + (value ? ' ' + value : ' icon-empty');
		}
		return icon;
	}

	function Tree(element, options) {
		var self = this;
		this.element = element;
		this.options = $.extend({}, defaults, options);
		this.all = [];
		this.selected = null;

		var root = document.createElement('ul');
		root.className = 'treeview list-group';
		element.innerHTML = '';
		element.appendChild(root);

		var data = this.options.data || [];
		for (var i = 0; i < data.length; i++) {
			this.build(data[i], root, 1, null);
		}

		element.addEventListener('click', function (e) {
			self.onClick(e);
		});
	}

	Tree.prototype.build = function (node, list, level, parent) {
		var item = document.createElement('li');
		item.className = 'node-tree';
		var row = document.createElement('div');
		row.className = 'node-row';
		row.style.paddingLeft = ((level - 1) * 16 + 4) + 'px';

		var children = node.nodes && node.nodes.length ? node.nodes : null;
		var toggle = makeIcon(children ? this.options.expandIcon : '', 'expand-icon');
		row.appendChild(toggle);
		if (node.icon) {
			row.appendChild(makeIcon(node.icon, 'node-icon'));
		}

		var label;
		if (this.options.enableLinks && node.href) {
			label = document.createElement('a');
			label.href = node.href;
			if (node.target) {
				label.target = node.target;
			}
		} else {
			label = document.createElement('span');
		}
		label.className = 'node-text';
		label.textContent = node.text == null ? '' : String(node.text);
		row.appendChild(label);
		item.appendChild(row);
		list.appendChild(item);

		var entry = { node: node, item: item, row: row, toggle: toggle, label: label, parent: parent, children: [], list: null, expanded: false };
		row.treeEntry = entry;
		this.all.push(entry);

		if (children) {
			entry.list = document.createElement('ul');
			entry.list.className = 'node-children';
			item.appendChild(entry.list);
			for (var i = 0; i < children.length; i++) {
				entry.children.push(this.build(children[i], entry.list, level + 1, entry));
			}
			this.setExpanded(entry, level < this.options.levels);
		}
		return entry;
	};

	Tree.prototype.setExpanded = function (entry, expanded) {
		if (!entry.list) {
			return;
		}
		entry.expanded = expanded;
		entry.list.style.display = expanded ? '' : 'none';
		entry.item.classList.toggle('node-expanded', expanded);
		var toggle = makeIcon(expanded ? this.options.collapseIcon : this.options.expandIcon, 'expand-icon');
		entry.row.replaceChild(toggle, entry.toggle);
		entry.toggle = toggle;
	};

	Tree.prototype.select = function (entry) {
		if (!this.options.highlightSelected) {
			return;
		}
		if (this.selected) {
			this.selected.row.classList.remove('node-selected');
		}
		this.selected = entry;
		entry.row.classList.add('node-selected');
	};

	Tree.prototype.onClick = function (e) {
		var row = e.target.closest ? e.target.closest('.node-row') : null;
		if (!row || !row.treeEntry) {
			return;
		}
		var entry = row.treeEntry;
		if (e.target === entry.toggle) {
			this.setExpanded(entry, !entry.expanded);
			return;
		}
		this.select(entry);
		if (entry.label.tagName !== 'A') {
			this.setExpanded(entry, !entry.expanded);
		}
	};

	Tree.prototype.expandAll = function () {
		for (var i = 0; i < this.all.length; i++) {
			this.setExpanded(this.all[i], true);
		}
	};

	Tree.prototype.collapseAll = function () {
		for (var i = 0; i < this.all.length; i++) {
			this.setExpanded(this.all[i], false);
		}
	};

	Tree.prototype.clearSearch = function () {
		for (var i = 0; i < this.all.length; i++) {
			this.all[i].row.classList.remove('search-result');
			this.all[i].item.classList.remove('node-hidden');
		}
	};

	Tree.prototype.search = function (pattern, options) {
		options = $.extend({ ignoreCase: true, exactMatch: false, revealResults: true, filter: false }, options);
		this.clearSearch();
		pattern = pattern == null ? '' : String(pattern);
		if (!pattern) {
			return 0;
		}
		if (options.ignoreCase) {
			pattern = pattern.toLowerCase();
		}
		var i, entry, matches = [], keep = [];
		for (i = 0; i < this.all.length; i++) {
			entry = this.all[i];
			var text = entry.label.textContent;
			if (options.ignoreCase) {
				text = text.toLowerCase();
			}
			if (options.exactMatch ? text === pattern : text.indexOf(pattern) >= 0) {
				matches.push(entry);
				entry.row.classList.add('search-result');
			}
		}
		for (i = 0; i < matches.length; i++) {
			for (entry = matches[i]; entry; entry = entry.parent) {
				keep.push(entry);
				if (options.revealResults && entry !== matches[i]) {
					this.setExpanded(entry, true);
				}
			}
		}
		if (options.filter) {
			for (i = 0; i < this.all.length; i++) {
				if (keep.indexOf(this.all[i]) < 0) {
					this.all[i].item.classList.add('node-hidden');
				}
			}
		}
		return matches.length;
	};

	$.fn.treeview = function (options, args) {
		var result;
		this.each(function () {
			if (typeof options === 'string') {
				var tree = this.treeviewInstance;
				if (!tree || typeof tree[options] !== 'function' || options.charAt(0) === '_') {
					throw new Error('treeview: no method ' + options);
				}
				var value = tree[options].apply(tree, Array.isArray(args) ? args : (args === undefined ? [] : [args]));
				if (result === undefined) {
					result = value;
				}
			} else {
				this.treeviewInstance = new Tree(this, options || {});
			}
		});
		return result === undefined ? this : result;
	};
})(window.jQuery, document);
