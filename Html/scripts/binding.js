/*
 * Link between an edit-mode page (the preview in the documenter window) and the program (own code).
 *
 * Page to program: Binding.raise(name, [id, value]) hands the event to
 * window.sytatorHost.raise(name, parameters) when the browser host provides that object (the
 * program registers its handlers by these names; parameters[0] is always the element id):
 *   "onClick"       [id]            a click on a button or role="button" element that has an id
 *                                   (ButtonBrowse, ButtonClear, btnSave_<key>, ...);
 *   "textChanged"   [id, text]      an input or textarea changed (inline editors: on Save);
 *   "toggleChanged" [id, "true"|"false"]  a checkbox (include toggle) changed;
 *   "imageChanged"  [id, url]       an image changed.
 * Program to page (run with ExecuteJavaScript):
 *   updateText(id, text), updateToggle(id, checked), updateImage(id, url)  set a value without
 *   raising an event; saveState() sends every field that changed since (inline editors excepted:
 *   they send on their Save button).
 * Changes are heard through jQuery, as bootstrap-toggle reports a switch's change with jQuery's
 * change() (no DOM event). updateToggle sets a switch with bootstrapToggle('on' | 'off'), which
 * reports a change as well: Binding.isUpdating() is true meanwhile, and such a change is not sent.
 */
(function (window, document) {
	'use strict';

	var known = {};
	var updating = false;

	function raise(name, parameters) {
		var host = window.sytatorHost;
		if (host && typeof host.raise === 'function') {
			host.raise(name, parameters.map(function (p) {
				return p == null ? '' : String(p);
			}));
		}
	}

	function isField(element) {
		return element && element.id &&
			(element.tagName === 'TEXTAREA' || (element.tagName === 'INPUT' && element.type === 'text'));
	}

	function isInlineEditor(element) {
		var next = element.nextElementSibling;
		return !!next && next.classList.contains('buttons-panel');
	}

	function lastText(element) {
		return Object.prototype.hasOwnProperty.call(known, element.id) ? known[element.id] : element.defaultValue;
	}

	function sendText(element) {
		if (!isField(element) || lastText(element) === element.value) {
			return false;
		}
		known[element.id] = element.value;
		raise('textChanged', [element.id, element.value]);
		return true;
	}

	function notify(element) {
		var event = document.createEvent('Event');
		event.initEvent('binding:update', true, false);
		element.dispatchEvent(event);
	}

	window.updateText = function (id, text) {
		var element = document.getElementById(id);
		if (!element) {
			return;
		}
		text = text == null ? '' : String(text);
		known[id] = text;
		if (element.tagName === 'INPUT' || element.tagName === 'TEXTAREA') {
			element.value = text;
		} else {
			element.textContent = text;
		}
		notify(element);
	};

	window.updateToggle = function (id, checked) {
		var element = document.getElementById(id);
		if (!element) {
			return;
		}
		checked = checked === true || String(checked).toLowerCase() === 'true';
		updating = true;
		try {
			if (window.jQuery.fn.bootstrapToggle && element.getAttribute('data-toggle') === 'toggle') {
				window.jQuery(element).bootstrapToggle(checked ? 'on' : 'off');
			} else {
				element.checked = checked;
			}
		} finally {
			updating = false;
		}
		notify(element);
	};

	window.updateImage = function (id, url) {
		var element = document.getElementById(id);
		if (element) {
			element.src = url || '';
			notify(element);
		}
	};

	window.saveState = function () {
		var fields = document.querySelectorAll('input[type="text"][id], textarea[id]');
		for (var i = 0; i < fields.length; i++) {
			if (!isInlineEditor(fields[i])) {
				sendText(fields[i]);
			}
		}
	};

	window.jQuery(document).on('change', function (e) {
		var element = e.target;
		if (updating) {
			return;
		}
		if (element.tagName === 'INPUT' && element.type === 'checkbox' && element.id) {
			raise('toggleChanged', [element.id, element.checked ? 'true' : 'false']);
		} else if (isField(element) && !isInlineEditor(element)) {
			sendText(element);
		}
	});

	document.addEventListener('click', function (e) {
		var button = e.target.closest ? e.target.closest('button[id], [role="button"][id]') : null;
		if (button) {
			raise('onClick', [button.id]);
		}
	});

	window.Binding = {
		raise: raise,
		sendText: sendText,
		isUpdating: function () {
			return updating;
		},
		knownText: function (id) {
			var element = document.getElementById(id);
			return element ? lastText(element) : '';
		}
	};
})(window, document);
