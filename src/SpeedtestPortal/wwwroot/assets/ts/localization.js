// Starts i18next with the page's dictionary (window.SpeedWanWords from /localization/{code}.js) and
// gives the other scripts window.t(key, options), which answers the key itself when it is missing.
(function () {
    'use strict';

    var words = window.SpeedWanWords || {};
    var script = document.querySelector('script[src*="/localization/"]');
    var match = script && /\/localization\/([^/?#]+)\.js/.exec(script.getAttribute('src'));
    var select = document.getElementById('language-select');
    var code = match ? decodeURIComponent(match[1]) : (select && select.value) || document.documentElement.lang || 'vi';

    if (window.i18next) {
        var resources = {};
        resources[code] = { translation: words };
        window.i18next.init({
            lng: code,
            fallbackLng: false,
            resources: resources,
            initAsync: false,
            // Keys are flat ("host.title"), so neither dots nor colons split them.
            keySeparator: false,
            nsSeparator: false,
            // Callers put the text into textContent or attributes, never into HTML.
            interpolation: { escapeValue: false }
        });
        window.t = function (key, options) {
            return window.i18next.t(key, options);
        };
    } else {
        window.t = function (key) {
            return words[key] || key;
        };
    }
})();
