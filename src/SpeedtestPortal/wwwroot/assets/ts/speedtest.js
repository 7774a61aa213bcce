// The speed test on / and /embed: ping, download and upload against the chosen node (node
// protocol: GET /ping, GET /download?bytes=N, POST /upload), then saves the result and its samples.
// Loaded on every page; it acts only where the test's root element exists.
(function () {
    'use strict';

    var root = document.getElementById('speedtest');
    if (!root) return;

    var PING_COUNT = 10;
    var PING_TIMEOUT_MS = 2000;
    var PHASE_MS = 8000;
    var SAMPLE_MS = 250;
    var MULTI_CONNECTIONS = 4;
    var DOWNLOAD_BYTES = 25 * 1024 * 1024;
    var UPLOAD_BYTES = 4 * 1024 * 1024;

    var theme = root.getAttribute('data-embed-theme');
    if (theme) {
        document.documentElement.setAttribute('data-theme', theme);
        // Applied again once every deferred script has run, so nothing set earlier overrides it.
        document.addEventListener('DOMContentLoaded', function () {
            document.documentElement.setAttribute('data-theme', theme);
        });
    }

    var appRoot = (document.querySelector('meta[name="app-root"]') || {}).content || '/';
    var select = document.getElementById('st-server');
    var startButton = document.getElementById('st-start');
    var statusText = document.getElementById('st-status');
    var current = document.getElementById('st-current');
    var progress = document.getElementById('st-progress');
    var saved = document.getElementById('st-saved');
    var link = document.getElementById('st-link');
    var share = document.getElementById('st-share');

    // The dictionary lookup of localization.js, which the page loads first.
    var word = window.t;

    function setStatus(key) {
        statusText.textContent = word(key);
    }

    function show(name, value) {
        var element = root.querySelector('[data-st="' + name + '"]');
        if (element) element.textContent = value == null ? '–' : String(value);
    }

    function round(value, digits) {
        var factor = Math.pow(10, digits);
        return Math.round(value * factor) / factor;
    }

    function median(values) {
        if (!values.length) return null;
        var sorted = values.slice().sort(function (a, b) { return a - b; });
        var middle = sorted.length >> 1;
        return sorted.length % 2 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
    }

    function randomHex(bytes) {
        var values = crypto.getRandomValues(new Uint8Array(bytes));
        return Array.prototype.map.call(values, function (b) { return (b < 16 ? '0' : '') + b.toString(16); }).join('');
    }

    function wait(ms) {
        return new Promise(function (resolve) { setTimeout(resolve, ms); });
    }

    // One round trip to the node in milliseconds, or null when it fails or times out.
    function ping(url) {
        var controller = new AbortController();
        var timer = setTimeout(function () { controller.abort(); }, PING_TIMEOUT_MS);
        var started = performance.now();
        return fetch(url + '/ping', { cache: 'no-store', signal: controller.signal })
            .then(function (response) {
                return response.ok ? response.arrayBuffer().then(function () { return performance.now() - started; }) : null;
            })
            .catch(function () { return null; })
            .finally(function () { clearTimeout(timer); });
    }

    async function measurePing(url) {
        // A first ping opens the connection (TLS handshake) and is not counted.
        await ping(url);
        var times = [];
        for (var i = 0; i < PING_COUNT; i++) {
            var time = await ping(url);
            if (time != null) times.push(time);
            progress.value = (i + 1) / PING_COUNT * 10;
        }
        if (!times.length) return null;
        var jitter = 0;
        for (var j = 1; j < times.length; j++) jitter += Math.abs(times[j] - times[j - 1]);
        return {
            pingMinMs: round(Math.min.apply(null, times), 2),
            pingMedianMs: round(median(times), 2),
            pingMaxMs: round(Math.max.apply(null, times), 2),
            jitterMs: round(times.length > 1 ? jitter / (times.length - 1) : 0, 2),
            packetLossPercent: round((PING_COUNT - times.length) / PING_COUNT * 100, 2)
        };
    }

    function downloadLoop(url, state) {
        return (async function () {
            while (!state.done) {
                var response = await fetch(url + '/download?bytes=' + DOWNLOAD_BYTES + '&r=' + Math.random(),
                    { cache: 'no-store', signal: state.controller.signal });
                var reader = response.body.getReader();
                for (;;) {
                    var chunk = await reader.read();
                    if (chunk.done) break;
                    state.bytes += chunk.value.length;
                }
            }
        })().catch(function () { /* aborted at the end of the phase, or the node dropped the connection */ });
    }

    // XMLHttpRequest reports upload progress, so bytes count while a request is still sending.
    function uploadLoop(url, state, body) {
        return new Promise(function (resolve) {
            function next() {
                if (state.done) return resolve();
                var xhr = new XMLHttpRequest();
                var sent = 0;
                state.requests.push(xhr);
                xhr.upload.onprogress = function (event) {
                    state.bytes += event.loaded - sent;
                    sent = event.loaded;
                };
                xhr.onloadend = function () {
                    state.requests.splice(state.requests.indexOf(xhr), 1);
                    if (xhr.status === 200 && sent < body.size) state.bytes += body.size - sent;
                    if (xhr.status === 200) next(); else resolve();
                };
                xhr.open('POST', url + '/upload?r=' + Math.random());
                xhr.send(body);
            }
            next();
        });
    }

    // Runs one load phase for PHASE_MS: samples every SAMPLE_MS, pings in parallel for the loaded latency.
    async function measureLoad(phase, url, connections, samples, progressFrom) {
        var state = { bytes: 0, done: false, controller: new AbortController(), requests: [] };
        var latencies = [];
        var started = performance.now();
        var lastBytes = 0;
        var lastTime = started;

        var sampler = setInterval(function () {
            var now = performance.now();
            var mbps = (state.bytes - lastBytes) * 8 / ((now - lastTime) / 1000) / 1e6;
            lastBytes = state.bytes;
            lastTime = now;
            samples.push({ phase: phase, timestampMs: Math.round(now - started), speedMbps: round(mbps, 3) });
            current.textContent = mbps.toFixed(2);
            progress.value = progressFrom + Math.min(1, (now - started) / PHASE_MS) * 45;
        }, SAMPLE_MS);

        var pinger = (async function () {
            while (!state.done) {
                var time = await ping(url);
                if (time != null && !state.done) latencies.push(time);
                await wait(200);
            }
        })();

        var body = null;
        if (phase === 'upload') {
            var part = crypto.getRandomValues(new Uint8Array(65536));
            var parts = [];
            for (var p = 0; p < UPLOAD_BYTES / 65536; p++) parts.push(part);
            body = new Blob(parts, { type: 'application/octet-stream' });
        }
        var loops = [];
        for (var i = 0; i < connections; i++) {
            loops.push(phase === 'download' ? downloadLoop(url, state) : uploadLoop(url, state, body));
        }

        await Promise.race([wait(PHASE_MS), Promise.all(loops)]);
        var seconds = (performance.now() - started) / 1000;
        var bytes = state.bytes;
        state.done = true;
        clearInterval(sampler);
        state.controller.abort();
        state.requests.slice().forEach(function (xhr) { xhr.abort(); });
        await pinger;

        var mbps = bytes * 8 / seconds / 1e6;
        return { mbps: round(mbps, 3), megabytes: round(mbps / 8, 3), latency: latencies.length ? round(median(latencies), 2) : null };
    }

    async function post(path, data) {
        var response = await fetch(appRoot + path, {
            method: 'POST',
            headers: { 'Content-Type': 'application/json' },
            body: JSON.stringify(data)
        });
        if (!response.ok) throw new Error('HTTP ' + response.status);
        var text = await response.text();
        return text ? JSON.parse(text) : null;
    }

    async function save(result, samples) {
        var answer;
        try {
            answer = await post('api/results', result);
        } catch (error) {
            // Only a network failure is retried; the same key and token make the repeat safe.
            if (!(error instanceof TypeError)) throw error;
            answer = await post('api/results', result);
        }
        await post('api/results/' + answer.resultId + '/samples', { token: result.token, samples: samples });
        return answer.resultId;
    }

    function setBusy(busy) {
        startButton.disabled = busy;
        select.disabled = busy;
        root.querySelectorAll('input[name="st-mode"]').forEach(function (input) { input.disabled = busy; });
        root.classList.toggle('st-running', busy);
    }

    async function run() {
        var option = select.options[select.selectedIndex];
        if (!option) return;
        var url = option.getAttribute('data-url').replace(/\/+$/, '');
        var mode = (root.querySelector('input[name="st-mode"]:checked') || {}).value === 'multi' ? 'multi' : 'single';
        var connections = mode === 'multi' ? MULTI_CONNECTIONS : 1;
        var samples = [];

        setBusy(true);
        saved.hidden = true;
        root.querySelectorAll('[data-st]').forEach(function (element) { element.textContent = '–'; });
        current.textContent = '–';
        progress.value = 0;

        var startedAt = new Date();
        try {
            setStatus('test.status.ping');
            var pings = await measurePing(url);
            if (!pings) {
                setStatus('test.status.unreachable');
                return;
            }
            Object.keys(pings).forEach(function (name) { show(name, pings[name]); });

            setStatus('test.status.download');
            var download = await measureLoad('download', url, connections, samples, 10);
            show('downloadSpeedMbps', download.mbps);
            show('downloadSpeedMegabytesPerSecond', download.megabytes);
            show('loadedLatencyMs', download.latency);

            setStatus('test.status.upload');
            var upload = await measureLoad('upload', url, connections, samples, 55);
            show('uploadSpeedMbps', upload.mbps);
            show('uploadSpeedMegabytesPerSecond', upload.megabytes);
            show('uploadLatencyMs', upload.latency);
            var completedAt = new Date();
            progress.value = 100;
            current.textContent = '–';

            setStatus('test.status.saving');
            var result = {
                token: randomHex(32),
                idempotencyKey: crypto.randomUUID(),
                serverId: Number(option.value),
                testMode: mode,
                connectionCount: connections,
                pingMinMs: pings.pingMinMs,
                pingMedianMs: pings.pingMedianMs,
                pingMaxMs: pings.pingMaxMs,
                jitterMs: pings.jitterMs,
                packetLossPercent: pings.packetLossPercent,
                downloadSpeedMbps: download.mbps,
                downloadSpeedMegabytesPerSecond: download.megabytes,
                uploadSpeedMbps: upload.mbps,
                uploadSpeedMegabytesPerSecond: upload.megabytes,
                loadedLatencyMs: download.latency,
                uploadLatencyMs: upload.latency,
                testStartedAt: startedAt.toISOString(),
                testCompletedAt: completedAt.toISOString(),
                durationMs: completedAt.getTime() - startedAt.getTime()
            };
            var resultId;
            try {
                resultId = await save(result, samples);
            } catch (error) {
                setStatus('test.status.saveFailed');
                return;
            }
            var address = new URL(appRoot + 'result/' + resultId, location.href).href;
            link.href = address;
            link.textContent = address;
            if (share) share.setAttribute('data-share-url', address);
            saved.hidden = false;
            setStatus('test.status.done');
        } finally {
            setBusy(false);
        }
    }

    startButton.addEventListener('click', function () {
        run().catch(function () {
            setStatus('test.status.unreachable');
            setBusy(false);
        });
    });
})();
