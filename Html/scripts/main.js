/*
 * Behaviour of the generated documentation pages (own code):
 *  - a panel heading that carries the expand/collapse icons (span.expanded / span.collapsed)
 *    opens and closes its .panel-collapse ("collapse in" = open) when clicked;
 *  - the actions menu items #ExpandAll and #CollapseAll open or close every panel;
 *  - copy buttons (.btn-clipboard, clipboard.js when the page loads it): a button copies the element
 *    its data-clipboard-target names in its own panel (clipboard.js's target option), as a page
 *    can hold several elements of that class;
 *  - a key link (a.anchor-link, href="#<member>") opens the panel it points to;
 *  - an image that fails to load is replaced by images/blank.svg.
 * DocumenterPage.setExpanded(panel, bool) and DocumenterPage.isExpanded(panel) are used by
 * scripts/objectpage.js in edit mode.
 */
(function (window, document) {
	'use strict';

	function childWithClass(element, className) {
		for (var child = element.firstElementChild; child; child = child.nextElementSibling) {
			if (child.classList.contains(className)) {
				return child;
			}
		}
		return null;
	}

	function isExpanded(panel) {
		var body = childWithClass(panel, 'panel-collapse');
		return !!body && body.classList.contains('in');
	}

	function setExpanded(panel, expanded) {
		var body = childWithClass(panel, 'panel-collapse');
		if (!body) {
			return;
		}
		body.classList.toggle('in', expanded);
		var heading = childWithClass(panel, 'panel-heading');
		if (heading) {
			var open = childWithClass(heading, 'expanded');
			var closed = childWithClass(heading, 'collapsed');
			if (open) {
				open.style.display = expanded ? '' : 'none';
			}
			if (closed) {
				closed.style.display = expanded ? 'none' : '';
			}
		}
	}

	function hasToggle(heading) {
		return !!(childWithClass(heading, 'expanded') || childWithClass(heading, 'collapsed'));
	}

	function setAll(expanded) {
		var panels = document.querySelectorAll('.panel');
		for (var i = 0; i < panels.length; i++) {
			setExpanded(panels[i], expanded);
		}
	}

	window.DocumenterPage = {
		isExpanded: isExpanded,
		setExpanded: setExpanded,
		setAll: setAll
	};

	document.addEventListener('click', function (e) {
		var target = e.target;
		if (!target.closest) {
			return;
		}

		var action = target.closest('#ExpandAll, #CollapseAll');
		if (action) {
			e.preventDefault();
			setAll(action.id === 'ExpandAll');
			return;
		}

		var anchor = target.closest('a.anchor-link');
		if (anchor) {
			var panel = document.getElementById((anchor.getAttribute('href') || '').replace(/^#/, ''));
			if (panel && panel.classList.contains('panel')) {
				setExpanded(panel, true);
			}
			return;
		}

		var heading = target.closest('.panel-heading');
		if (heading && hasToggle(heading) && !target.closest('input, label, button, a, .toggle')) {
			setExpanded(heading.parentNode, !isExpanded(heading.parentNode));
		}
	});

	// Images: a broken one shows the blank placeholder that sits beside scripts/ in images/.
	var blank = (function () {
		var scripts = document.getElementsByTagName('script');
		for (var i = 0; i < scripts.length; i++) {
			var src = scripts[i].getAttribute('src') || '';
			if (/(^|\/)main\.js$/.test(src)) {
				return src.replace(/scripts\/main\.js$/, 'images/blank.svg');
			}
		}
		return 'images/blank.svg';
	})();

	document.addEventListener('error', function (e) {
		var image = e.target;
		if (image && image.tagName === 'IMG' && !image.hasAttribute('data-blank')) {
			image.setAttribute('data-blank', 'true');
			image.src = blank;
		}
	}, true);

	function init() {
		var headings = document.querySelectorAll('.panel-heading');
		for (var i = 0; i < headings.length; i++) {
			if (hasToggle(headings[i])) {
				headings[i].classList.add('panel-toggle');
			}
		}
		if (window.Clipboard) {
			new window.Clipboard('.btn-clipboard', {
				target: function (trigger) {
					var selector = trigger.getAttribute('data-clipboard-target');
					var panel = trigger.closest('.panel-body');
					return (panel && panel.querySelector(selector)) || document.querySelector(selector);
				}
			}).on('success', function (event) {
				var button = event.trigger;
				event.clearSelection();
				button.classList.add('copied');
				setTimeout(function () {
					button.classList.remove('copied');
				}, 1500);
			});
		}
	}

	if (document.readyState === 'loading') {
		document.addEventListener('DOMContentLoaded', init);
	} else {
		init();
	}
})(window, document);
