// Analytics page: the per-ISP table of /api/analytics for a date range.
(function () {
    'use strict';
    const root = document.getElementById('analytics-root');
    if (!root) return;

    const base = (document.querySelector('meta[name="app-root"]') || {}).content || '/';
    const locale = root.getAttribute('data-locale') || undefined;
    const form = document.getElementById('analytics-range');
    const rows = document.getElementById('analytics-rows');
    const empty = document.getElementById('analytics-empty');
    const error = document.getElementById('analytics-error');
    const number = new Intl.NumberFormat(locale, { maximumFractionDigits: 2 });
    let request = 0;

    // The dictionary lookup of localization.js, which the page loads first.
    const t = window.t;

    // A picked day is a day on the visitor's clock; the API compares UTC times without a zone.
    function dayBound(value, end) {
        if (!value) return '';
        const [year, month, day] = value.split('-').map(Number);
        const local = end ? new Date(year, month - 1, day, 23, 59, 59, 999) : new Date(year, month - 1, day);
        return local.toISOString().replace('Z', end ? '9999' : '');
    }

    function cell(row, text, numeric) {
        const td = document.createElement('td');
        td.textContent = text;
        if (numeric) td.className = 'num';
        row.appendChild(td);
    }

    async function load() {
        const current = ++request;
        const data = new FormData(form);
        const params = new URLSearchParams();
        const from = dayBound(data.get('fromDate'), false);
        const to = dayBound(data.get('toDate'), true);
        if (from) params.set('fromDate', from);
        if (to) params.set('toDate', to);
        error.hidden = true;
        try {
            const response = await fetch(base + 'api/analytics?' + params, { headers: { Accept: 'application/json' } });
            if (!response.ok) throw new Error(String(response.status));
            const items = await response.json();
            if (current !== request) return;
            rows.replaceChildren();
            for (const item of items) {
                const row = document.createElement('tr');
                cell(row, item.isp === 'Unknown' ? t('analytics.unknownIsp') : item.isp);
                cell(row, number.format(item.testCount), true);
                for (const value of [item.avgDownloadMbps, item.maxDownloadMbps, item.avgUploadMbps, item.maxUploadMbps, item.avgPingMs, item.avgJitterMs, item.avgPacketLoss]) {
                    cell(row, value === null || value === undefined ? '–' : number.format(value), true);
                }
                rows.appendChild(row);
            }
            empty.hidden = items.length > 0;
        } catch {
            if (current !== request) return;
            error.textContent = t('error.generic');
            error.hidden = false;
        }
    }

    form.addEventListener('submit', function (event) {
        event.preventDefault();
        load();
    });
    form.addEventListener('reset', function () {
        // The fields are cleared after this event.
        setTimeout(load);
    });

    load();
})();
