// Translates the data-i18n elements that scripts insert (the server already translated the page's
// own markup): data-i18n sets the text, data-i18n-aria the aria-label, data-i18n-placeholder the
// placeholder, each through window.t (localization.js).
(function () {
    'use strict';

    var targets = [
        ['data-i18n', function (element, text) { element.textContent = text; }],
        ['data-i18n-aria', function (element, text) { element.setAttribute('aria-label', text); }],
        ['data-i18n-placeholder', function (element, text) { element.setAttribute('placeholder', text); }]
    ];

    window.translateElements = function (root) {
        root = root || document;
        var t = window.t || function (key) { return key; };
        targets.forEach(function (target) {
            var name = target[0];
            var elements = Array.prototype.slice.call(root.querySelectorAll('[' + name + ']'));
            if (root.hasAttribute && root.hasAttribute(name)) elements.push(root);
            elements.forEach(function (element) {
                target[1](element, t(element.getAttribute(name)));
            });
        });
    };
})();
