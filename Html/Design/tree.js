/*
 * Tree page wiring (own code). Embedded in the program as the resource
 * "Devart.SytaTor.Documenter.Html.Scripts.Design.tree.js"; TreeViewPageBuilder appends it to
 * scripts/treeview-data.js after the statement
 *   $(document).ready(function () { var data = [...]; $('#tree').treeview({...}); });
 * so the tree is drawn by the time this runs (ready callbacks run in order).
 * treeview.html gives: input#input-search, a#btn-expand-nodes, a#btn-collapse-nodes, div#tree.
 * bootstrap-treeview draws a node's icon (and the expand and collapse icons) as class names of a
 * span.icon, and its href as a plain link; the program's nodes give image paths
 * ("images/table.svg") and the frame to open the page in (target). So each drawn icon shows its
 * image, and a clicked link opens in its node's frame (the node found with getNode).
 */
$(function () {
	'use strict';

	var tree = $('#tree');
	var element = tree.get(0);

	function showIcons() {
		$(element).find('span.icon').each(function () {
			var image = this.className.split(' ').filter(function (name) {
				return name.indexOf('/') >= 0;
			})[0];
			if (image) {
				this.style.backgroundImage = 'url("' + image + '")';
			}
		});
	}

	if (element) {
		showIcons();
		new MutationObserver(showIcons).observe(element, { childList: true, subtree: true });
		element.addEventListener('click', function (e) {
			var link = e.target.closest ? e.target.closest('a') : null;
			var item = link && link.closest('li[data-nodeid]');
			var node = item && tree.treeview('getNode', Number(item.getAttribute('data-nodeid')));
			if (node && node.target) {
				link.target = node.target;
			}
		}, true);
	}

	function onClick(id, action) {
		var link = document.getElementById(id);
		if (link) {
			link.addEventListener('click', function (e) {
				e.preventDefault();
				action();
			});
		}
	}

	onClick('btn-expand-nodes', function () {
		tree.treeview('expandAll');
	});

	onClick('btn-collapse-nodes', function () {
		tree.treeview('collapseAll');
	});

	var input = document.getElementById('input-search');
	if (!input) {
		return;
	}

	var timer = null;

	function search() {
		var pattern = input.value.replace(/^\s+|\s+$/g, '');
		tree.treeview('clearSearch');
		if (pattern) {
			// The plugin takes the pattern as a regular expression; the text typed is searched as it is.
			tree.treeview('search', [pattern.replace(/[.*+?^${}()|[\]\\]/g, '\\$&'), { ignoreCase: true, exactMatch: false, revealResults: true }]);
		}
	}

	input.addEventListener('input', function () {
		clearTimeout(timer);
		timer = setTimeout(search, 150);
	});

	input.addEventListener('keydown', function (e) {
		if (e.key === 'Escape' || e.keyCode === 27) {
			input.value = '';
			search();
		} else if (e.key === 'Enter' || e.keyCode === 13) {
			e.preventDefault();
			clearTimeout(timer);
			search();
		}
	});
});
