/*
 * Edit-mode cover page (DocumentPageBuilder in interactive mode) (own code):
 *  - the fields Title, Description, Header, Autor, Copyright and CreatedDateFormat send their
 *    text when changed (scripts/binding.js); Enter in a one-line field ends the edit;
 *  - a date format chosen from the list #CreatedDateFormatComboBox (li.item-created-format)
 *    goes into #CreatedDateFormat and is sent at once;
 *  - the title and description grow with their text;
 *  - the logo (#TitleImage) gets the class "no-image" while it cannot be shown.
 * ButtonBrowse / ButtonClear and the EnableBreadcrumbs toggle are handled by scripts/binding.js.
 */
$(function () {
	'use strict';

	var Binding = window.Binding;

	function grow(area) {
		area.style.height = 'auto';
		area.style.height = area.scrollHeight + 'px';
	}

	var areas = document.querySelectorAll('.title-area textarea');
	for (var i = 0; i < areas.length; i++) {
		(function (area) {
			grow(area);
			area.addEventListener('input', function () {
				grow(area);
			});
			area.addEventListener('binding:update', function () {
				grow(area);
			});
		})(areas[i]);
	}

	document.addEventListener('keydown', function (e) {
		var input = e.target;
		if (input.tagName === 'INPUT' && input.type === 'text' && (e.key === 'Enter' || e.keyCode === 13)) {
			e.preventDefault();
			input.blur();
		}
	});

	document.addEventListener('click', function (e) {
		var item = e.target.closest ? e.target.closest('.item-created-format a') : null;
		if (!item) {
			return;
		}
		e.preventDefault();
		var field = document.getElementById('CreatedDateFormat');
		if (field) {
			field.value = item.textContent;
			if (Binding) {
				Binding.sendText(field);
			}
		}
	});

	var logo = document.getElementById('TitleImage');
	if (logo) {
		var check = function () {
			logo.classList.toggle('no-image', !logo.getAttribute('src') || (logo.complete && logo.naturalWidth === 0));
		};
		logo.addEventListener('load', check);
		logo.addEventListener('error', check);
		logo.addEventListener('binding:update', check);
		check();
	}
});
