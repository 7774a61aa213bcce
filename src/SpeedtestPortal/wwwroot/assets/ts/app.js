// The layout's own controls: theme toggle, language menu, the "become host" dialog and the install
// banner with its iOS dialog. Each part acts only when its markup is on the page.
(function () {
    'use strict';

    var appRoot = (document.querySelector('meta[name="app-root"]') || {}).content || '/';
    var THEME_KEY = 'speedtest-theme';
    var INSTALL_KEY = 'speedtest-install-dismissed';

    var t = window.t;

    // Storage can be unavailable (private modes); then nothing is remembered.
    function load(key) {
        try { return localStorage.getItem(key); } catch (e) { return null; }
    }

    function save(key, value) {
        try { localStorage.setItem(key, value); } catch (e) { /* not remembered */ }
    }

    // Theme: dark unless light was chosen. The embed page has no toggle and keeps its own theme.
    var toggle = document.getElementById('theme-toggle');
    if (toggle) {
        var applyTheme = function (theme) {
            document.documentElement.setAttribute('data-theme', theme);
            toggle.setAttribute('aria-pressed', String(theme === 'light'));
        };
        applyTheme(load(THEME_KEY) === 'light' ? 'light' : 'dark');
        toggle.addEventListener('click', function () {
            var theme = document.documentElement.getAttribute('data-theme') === 'light' ? 'dark' : 'light';
            applyTheme(theme);
            save(THEME_KEY, theme);
        });
    }

    // Language: the cookie keeps the choice for later visits; ?lang= renders this page in it now.
    var language = document.getElementById('language-select');
    if (language) {
        language.addEventListener('change', function () {
            document.cookie = 'speedtest-language=' + encodeURIComponent(language.value) +
                '; path=' + appRoot + '; max-age=31536000; SameSite=Lax';
            var url = new URL(window.location.href);
            url.searchParams.set('lang', language.value);
            window.location.assign(url.toString());
        });
    }

    // Become a host.
    var hostDialog = document.getElementById('host-dialog');
    var hostForm = document.getElementById('host-form');
    if (hostDialog && hostForm) {
        var api = appRoot + 'api/node-registrations';
        var fields = ['sponsorName', 'sponsorUrl', 'contact', 'name', 'city', 'country', 'latitude', 'longitude', 'endpoint'];
        var input = function (field) { return document.getElementById('host-' + field); };
        var endpoint = input('endpoint');
        var proof = document.getElementById('host-connectionProof');
        var agrees = document.getElementById('host-agreesToTerms');
        var status = document.getElementById('host-status');
        var buttons = hostForm.querySelectorAll('[data-host-check], [data-host-submit]');

        var setStatus = function (text, state) {
            status.textContent = text || '';
            if (state) status.setAttribute('data-state', state);
            else status.removeAttribute('data-state');
        };

        var clearErrors = function () {
            hostForm.querySelectorAll('[data-error-for]').forEach(function (error) { error.textContent = ''; });
            hostForm.querySelectorAll('[aria-invalid]').forEach(function (field) { field.removeAttribute('aria-invalid'); });
            setStatus('');
        };

        var showError = function (field, code, focus) {
            var error = hostForm.querySelector('[data-error-for="' + field + '"]');
            var text = t('error.' + code, { defaultValue: t('error.generic') });
            if (!error) {
                setStatus(text, 'error');
                return;
            }
            error.textContent = text;
            var control = input(field);
            if (control) {
                control.setAttribute('aria-invalid', 'true');
                if (focus) control.focus();
            }
        };

        var body = function () {
            var data = {};
            fields.forEach(function (field) {
                var value = input(field).value.trim();
                if (field === 'latitude' || field === 'longitude') data[field] = value === '' ? null : Number(value);
                else data[field] = value;
            });
            data.agreesToTerms = agrees.checked;
            data.connectionProof = proof.value;
            return data;
        };

        // Answers {ok, status, answer}; a network failure counts as status 0.
        var post = function (url, data) {
            return fetch(url, {
                method: 'POST',
                headers: { 'Content-Type': 'application/json' },
                body: JSON.stringify(data)
            }).then(function (response) {
                return response.json().catch(function () { return null; }).then(function (answer) {
                    return { ok: response.ok, status: response.status, answer: answer };
                });
            }, function () {
                return { ok: false, status: 0, answer: null };
            });
        };

        // An error answer {field, code} shows at its field, anything else in the status line.
        var report = function (result, focus) {
            var answer = result.answer;
            if (answer && answer.field && answer.code) {
                setStatus('');
                showError(answer.field, answer.code, focus);
            } else {
                setStatus(t(result.status === 429 ? 'error.tooManyRequests' : 'error.generic'), 'error');
            }
        };

        // Check and submit: the buttons wait, and an answer to an earlier normalize is dropped.
        var endpointRequest = 0;
        var send = function (url, message) {
            endpointRequest++;
            clearErrors();
            setStatus(t(message));
            buttons.forEach(function (button) { button.disabled = true; });
            return post(url, body()).then(function (result) {
                buttons.forEach(function (button) { button.disabled = false; });
                if (!result.ok) report(result, true);
                return result.ok ? result.answer : null;
            });
        };

        document.querySelectorAll('[data-host-server]').forEach(function (button) {
            button.addEventListener('click', function () {
                clearErrors();
                if (!hostDialog.open) hostDialog.showModal();
            });
        });

        // A proof belongs to one endpoint, so editing the endpoint asks for a new check.
        endpoint.addEventListener('input', function () { proof.value = ''; });
        endpoint.addEventListener('change', function () {
            var request = ++endpointRequest;
            hostForm.querySelector('[data-error-for="endpoint"]').textContent = '';
            endpoint.removeAttribute('aria-invalid');
            if (!endpoint.value.trim()) return;
            post(api + '/normalize', { url: endpoint.value.trim() }).then(function (result) {
                if (request !== endpointRequest) return;
                if (result.ok) endpoint.value = result.answer.endpoint;
                else report(result, false);
            });
        });

        hostForm.querySelector('[data-host-check]').addEventListener('click', function () {
            send(api + '/check', 'host.checking').then(function (answer) {
                if (!answer) return;
                endpoint.value = answer.endpoint;
                proof.value = answer.proof;
                setStatus(t('host.checked'), 'success');
            });
        });

        hostForm.addEventListener('submit', function (event) {
            event.preventDefault();
            send(api, 'host.submitting').then(function (answer) {
                if (!answer) return;
                setStatus(t('host.submitted', {
                    id: answer.id,
                    status: t('host.status.' + answer.status, { defaultValue: answer.status })
                }), 'success');
            });
        });
    }

    // Install banner: shown when the browser offers installation, or on iOS Safari where the
    // banner's button opens the two-step dialog instead. Closing it is remembered.
    var banner = document.getElementById('install-banner');
    if (banner) {
        var installPrompt = null;
        var iosDialog = document.getElementById('install-ios');
        var ios = /iphone|ipad|ipod/i.test(navigator.userAgent) ||
            (navigator.platform === 'MacIntel' && navigator.maxTouchPoints > 1);
        var standalone = navigator.standalone === true ||
            (window.matchMedia && window.matchMedia('(display-mode: standalone)').matches);
        var dismissed = load(INSTALL_KEY) === 'true';

        window.addEventListener('beforeinstallprompt', function (event) {
            event.preventDefault();
            installPrompt = event;
            if (!dismissed) banner.hidden = false;
        });
        if (ios && !standalone && !dismissed) banner.hidden = false;

        document.getElementById('install-action').addEventListener('click', function () {
            if (installPrompt) {
                installPrompt.prompt();
                installPrompt.userChoice.then(function () {
                    installPrompt = null;
                    banner.hidden = true;
                });
            } else if (iosDialog && !iosDialog.open) {
                iosDialog.showModal();
            }
        });
        document.querySelectorAll('[data-install-dismiss="true"]').forEach(function (button) {
            button.addEventListener('click', function () {
                dismissed = true;
                save(INSTALL_KEY, 'true');
                banner.hidden = true;
            });
        });
    }
})();
