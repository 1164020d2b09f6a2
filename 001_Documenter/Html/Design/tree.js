/*
 * Tree page wiring (own code). Embedded in the program as the resource
 * "Devart.SytaTor.Documenter.Html.Scripts.Design.tree.js"; TreeViewPageBuilder appends it to
 * scripts/treeview-data.js after the statement
 *   $(document).ready(function () { var data = [...]; $('#tree').treeview({...}); });
 * so the tree is drawn by the time this runs (ready callbacks run in order).
 * treeview.html gives: input#input-search, a#btn-expand-nodes, a#btn-collapse-nodes, div#tree.
 */
$(function () {
	'use strict';

	var tree = $('#tree');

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
			tree.treeview('search', [pattern, { ignoreCase: true, exactMatch: false, revealResults: true, filter: true }]);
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
