/*
 * Properties that scripts/mutate.min.js can watch (own code, stands in for the mutate plugin's
 * event list): each entry names a property of an element and reads it.
 */
window.mutate_event_stack = [
	{ name: 'width', read: function (element) { return element.offsetWidth; } },
	{ name: 'height', read: function (element) { return element.offsetHeight; } },
	{ name: 'scrollHeight', read: function (element) { return element.scrollHeight; } },
	{ name: 'value', read: function (element) { return element.value; } },
	{ name: 'text', read: function (element) { return element.textContent; } }
];
