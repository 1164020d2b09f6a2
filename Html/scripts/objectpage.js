/*
 * Edit-mode object page (the preview of a database object in the documenter window) (own code):
 *  - inline description editors (InlineEditorBuilder: textarea#<key> followed by a hidden
 *    div.buttons-panel with button#btnSave_<key> and button#btnCancel<key>): typing shows the
 *    buttons; Save (or Ctrl+Enter) sends the text ("textChanged", scripts/binding.js) before the
 *    button's own "onClick"; Cancel (or Escape) puts back the last text the program gave;
 *    the textarea grows with its text;
 *  - an include toggle in a panel heading opens the panel when switched on and closes it when off;
 *  - the actions menu items #IncludeAll / #ExcludeAll switch every include toggle of the page.
 */
$(function () {
	'use strict';

	var Binding = window.Binding;
	var Page = window.DocumenterPage;

	function grow() {
		this.style.height = 'auto';
		this.style.height = this.scrollHeight + 'px';
	}

	function setupEditor(area) {
		var panel = area.nextElementSibling;
		var save = document.getElementById('btnSave_' + area.id);
		var cancel = document.getElementById('btnCancel' + area.id);

		function show() {
			panel.style.display = '';
		}

		function hide() {
			panel.style.display = 'none';
		}

		function doSave() {
			if (Binding) {
				Binding.sendText(area);
			}
			hide();
		}

		function doCancel() {
			area.value = Binding ? Binding.knownText(area.id) : '';
			grow.call(area);
			hide();
		}

		area.addEventListener('input', show);
		area.addEventListener('focus', function () {
			if (area.value) {
				show();
			}
		});
		area.addEventListener('keydown', function (e) {
			if ((e.key === 'Enter' || e.keyCode === 13) && (e.ctrlKey || e.metaKey)) {
				e.preventDefault();
				if (save) {
					save.click();
				} else {
					doSave();
				}
			} else if (e.key === 'Escape' || e.keyCode === 27) {
				doCancel();
			}
		});
		if (save) {
			save.addEventListener('click', doSave);
		}
		if (cancel) {
			cancel.addEventListener('click', doCancel);
		}

		grow.call(area);
		if ($.fn.mutate) {
			$(area).mutate('scrollHeight', grow);
		} else {
			area.addEventListener('input', grow);
		}
	}

	var areas = document.querySelectorAll('textarea[id]');
	for (var i = 0; i < areas.length; i++) {
		var next = areas[i].nextElementSibling;
		if (next && next.classList.contains('buttons-panel')) {
			setupEditor(areas[i]);
		}
	}

	// bootstrap-toggle reports a switch's change with jQuery's change(), so it is heard through jQuery.
	$(document).on('change', function (e) {
		var input = e.target;
		if (input.type !== 'checkbox' || !Page || (Binding && Binding.isUpdating())) {
			return;
		}
		var heading = input.closest('.panel-heading');
		if (heading && heading.parentNode.classList.contains('panel')) {
			Page.setExpanded(heading.parentNode, input.checked);
		}
	});

	function includeAll(include) {
		var toggles = document.querySelectorAll('.content input[type="checkbox"]');
		for (var i = 0; i < toggles.length; i++) {
			if (toggles[i].checked !== include) {
				$(toggles[i]).bootstrapToggle(include ? 'on' : 'off');
			}
		}
	}

	document.addEventListener('click', function (e) {
		var item = e.target.closest ? e.target.closest('#IncludeAll, #ExcludeAll') : null;
		if (item) {
			e.preventDefault();
			includeAll(item.id === 'IncludeAll');
		}
	});
});
