// The "embed widget" dialog: the theme and node chosen there give the iframe code for
// {PublicOrigin}/embed?theme=…&host=…, with a copy button.
(function () {
    'use strict';

    var dialog = document.getElementById('embed-dialog');
    if (!dialog) return;

    var appRoot = (document.querySelector('meta[name="app-root"]') || {}).content || '/';
    var origin = dialog.getAttribute('data-origin') || window.location.origin;
    var theme = document.getElementById('embed-theme');
    var node = document.getElementById('embed-node');
    var code = document.getElementById('embed-code');
    var status = document.getElementById('embed-status');
    var nodesLoaded = false;

    var t = window.t;

    function attribute(value) {
        return String(value).replace(/&/g, '&amp;').replace(/"/g, '&quot;').replace(/</g, '&lt;');
    }

    function update() {
        var src = origin + appRoot + 'embed?theme=' + encodeURIComponent(theme.value) +
            (node.value ? '&host=' + encodeURIComponent(node.value) : '');
        code.value = '<iframe src="' + src + '" title="' + attribute(t('nav.test')) +
            '" width="100%" height="720" style="border:0;max-width:960px" loading="lazy"></iframe>';
        status.textContent = '';
        status.removeAttribute('data-state');
    }

    function loadNodes() {
        nodesLoaded = true;
        fetch(appRoot + 'api/history/servers').then(function (response) {
            if (!response.ok) throw new Error(response.status);
            return response.json();
        }).then(function (nodes) {
            nodes.forEach(function (item) {
                var option = document.createElement('option');
                option.value = item.id;
                option.textContent = item.name;
                node.appendChild(option);
            });
        }).catch(function () {
            // The automatic choice still works; a later opening tries again.
            nodesLoaded = false;
        });
    }

    document.querySelectorAll('[data-embed-config]').forEach(function (button) {
        button.addEventListener('click', function () {
            if (!nodesLoaded) loadNodes();
            update();
            if (!dialog.open) dialog.showModal();
        });
    });
    theme.addEventListener('change', update);
    node.addEventListener('change', update);

    document.getElementById('embed-copy').addEventListener('click', function () {
        var done = function (ok) {
            status.textContent = t(ok ? 'embed.copied' : 'embed.copyFailed');
            status.setAttribute('data-state', ok ? 'success' : 'error');
        };
        code.select();
        if (navigator.clipboard && window.isSecureContext) {
            navigator.clipboard.writeText(code.value).then(function () { done(true); }, function () { done(false); });
        } else {
            try { done(document.execCommand('copy')); } catch (e) { done(false); }
        }
    });
})();
