/*
 * Stand-in for bootstrap-toggle (own code, not bootstrap-toggle). Every
 *   <input type="checkbox" data-toggle="toggle" [data-on] [data-off] [data-size="mini"] [data-width]>
 * (ToggleCheckboxBuilder) becomes an on/off switch: the checkbox is moved into a
 *   label.toggle > (input, span.toggle-track > span.toggle-on, span.toggle-off, span.toggle-handle)
 * and hidden there, so its id, its checked state and its change events stay as they are; the
 * look follows :checked (styles/bootstrap-toggle.css). The input's classes are copied to the label.
 */
(function (window, document) {
	'use strict';

	function span(className, text) {
		var element = document.createElement('span');
		element.className = className;
		if (text) {
			element.textContent = text;
		}
		return element;
	}

	function wrap(input) {
		var parent = input.parentNode;
		if (!parent || (parent.classList && parent.classList.contains('toggle'))) {
			return;
		}
		var label = document.createElement('label');
		label.className = 'toggle' +
			(input.getAttribute('data-size') === 'mini' ? ' toggle-mini' : '') +
			(input.getAttribute('data-style') ? ' toggle-' + input.getAttribute('data-style') : '') +
			(input.className ? ' ' + input.className : '');
		var width = parseInt(input.getAttribute('data-width'), 10);
		if (width > 0) {
			label.style.width = width + 'px';
		}
		parent.insertBefore(label, input);
		label.appendChild(input);
		var track = span('toggle-track');
		track.appendChild(span('toggle-on', input.getAttribute('data-on') || 'On'));
		track.appendChild(span('toggle-off', input.getAttribute('data-off') || 'Off'));
		track.appendChild(span('toggle-handle'));
		label.appendChild(track);
	}

	function init() {
		var inputs = document.querySelectorAll('input[type="checkbox"][data-toggle="toggle"]');
		for (var i = 0; i < inputs.length; i++) {
			wrap(inputs[i]);
		}
	}

	if (window.jQuery) {
		window.jQuery.fn.bootstrapToggle = function () {
			return this.each(function () {
				wrap(this);
			});
		};
	}

	if (document.readyState === 'loading') {
		document.addEventListener('DOMContentLoaded', init);
	} else {
		init();
	}
})(window, document);
