// Test history page: filters, sortable and paged table of /api/history, export links.
// The layout loads this file on every page, so it acts only when the history page is shown.
(function () {
    'use strict';
    const root = document.getElementById('history-root');
    if (!root) return;

    const base = (document.querySelector('meta[name="app-root"]') || {}).content || '/';
    const locale = root.getAttribute('data-locale') || undefined;
    const form = document.getElementById('history-filters');
    const rows = document.getElementById('history-rows');
    const empty = document.getElementById('history-empty');
    const error = document.getElementById('history-error');
    const count = document.getElementById('history-count');
    const pageLabel = document.getElementById('history-page');
    const prev = document.getElementById('history-prev');
    const next = document.getElementById('history-next');
    const exports = { csv: document.getElementById('history-export-csv'), xlsx: document.getElementById('history-export-xlsx') };
    const number = new Intl.NumberFormat(locale, { maximumFractionDigits: 2 });
    const dateTime = new Intl.DateTimeFormat(locale, { dateStyle: 'short', timeStyle: 'medium' });
    const state = { filters: {}, sortBy: 'CreatedAt', sortDir: 'desc', page: 1, pageSize: 25, totalCount: 0 };
    let request = 0;

    // The dictionary lookup of localization.js, which the page loads first.
    const t = window.t;

    // The API's times are UTC, written with or without a zone designator.
    function utc(value) {
        return new Date(/(Z|[+-]\d\d:\d\d)$/i.test(value) ? value : value + 'Z');
    }

    // A picked day is a day on the visitor's clock; the API compares UTC times without a zone.
    function dayBound(value, end) {
        if (!value) return '';
        const [year, month, day] = value.split('-').map(Number);
        const local = end ? new Date(year, month - 1, day, 23, 59, 59, 999) : new Date(year, month - 1, day);
        return local.toISOString().replace('Z', end ? '9999' : '');
    }

    function readFilters() {
        const data = new FormData(form);
        const filters = {};
        const from = dayBound(data.get('fromDate'), false);
        const to = dayBound(data.get('toDate'), true);
        if (from) filters.fromDate = from;
        if (to) filters.toDate = to;
        for (const name of ['isp', 'clientIp', 'serverId']) {
            const value = String(data.get(name) || '').trim();
            if (value) filters[name] = value;
        }
        return filters;
    }

    function query(extra) {
        const params = new URLSearchParams(state.filters);
        params.set('sortBy', state.sortBy);
        params.set('sortDir', state.sortDir);
        for (const key of Object.keys(extra)) params.set(key, extra[key]);
        return params.toString();
    }

    function updateExports() {
        const extra = { offsetMinutes: -new Date().getTimezoneOffset() };
        const zone = Intl.DateTimeFormat().resolvedOptions().timeZone;
        if (zone) extra.zone = zone;
        for (const kind of Object.keys(exports)) {
            exports[kind].href = base + 'api/history/export?' + query(Object.assign({ format: kind }, extra));
        }
    }

    function cell(row, text) {
        const td = document.createElement('td');
        td.textContent = text;
        row.appendChild(td);
        return td;
    }

    function figure(value) {
        return value === null || value === undefined ? '–' : number.format(value);
    }

    function render(data) {
        state.totalCount = data.totalCount;
        rows.replaceChildren();
        for (const item of data.items) {
            const row = document.createElement('tr');
            const link = document.createElement('a');
            link.href = base + 'result/' + item.resultId;
            link.textContent = item.resultId.slice(0, 8);
            link.title = item.resultId;
            cell(row, '').appendChild(link);
            cell(row, dateTime.format(utc(item.createdAt)));
            cell(row, item.clientIp);
            cell(row, item.isp || '–');
            cell(row, item.serverName || '–');
            cell(row, t(item.testMode === 'multi' ? 'history.mode.multi' : 'history.mode.single'));
            for (const value of [item.downloadSpeedMbps, item.uploadSpeedMbps, item.pingMedianMs, item.jitterMs, item.packetLossPercent]) {
                cell(row, figure(value)).className = 'num';
            }
            rows.appendChild(row);
        }
        const pages = Math.max(1, Math.ceil(data.totalCount / data.pageSize));
        empty.hidden = data.items.length > 0;
        count.textContent = t('history.count', { count: number.format(data.totalCount) });
        pageLabel.textContent = t('history.pageOf', { page: number.format(data.page), pages: number.format(pages) });
        prev.disabled = data.page <= 1;
        next.disabled = data.page >= pages;
    }

    async function load() {
        const current = ++request;
        error.hidden = true;
        updateExports();
        for (const th of root.querySelectorAll('th')) {
            const sort = th.querySelector('[data-sort]').getAttribute('data-sort');
            th.setAttribute('aria-sort', sort !== state.sortBy ? 'none' : state.sortDir === 'asc' ? 'ascending' : 'descending');
        }
        try {
            const response = await fetch(base + 'api/history?' + query({ page: state.page, pageSize: state.pageSize }), { headers: { Accept: 'application/json' } });
            if (!response.ok) throw new Error(String(response.status));
            const data = await response.json();
            if (current === request) render(data);
        } catch {
            if (current !== request) return;
            error.textContent = t('error.generic');
            error.hidden = false;
        }
    }

    async function loadServers() {
        try {
            const response = await fetch(base + 'api/history/servers', { headers: { Accept: 'application/json' } });
            if (!response.ok) return;
            const select = form.elements.serverId;
            for (const node of await response.json()) {
                select.appendChild(new Option(node.name, node.id));
            }
        } catch {
            // The node filter then offers only "all".
        }
    }

    form.addEventListener('submit', function (event) {
        event.preventDefault();
        state.filters = readFilters();
        state.page = 1;
        load();
    });
    form.addEventListener('reset', function () {
        // The fields are cleared after this event.
        setTimeout(function () {
            state.filters = {};
            state.page = 1;
            load();
        });
    });
    root.querySelector('thead').addEventListener('click', function (event) {
        const button = event.target.closest('[data-sort]');
        if (!button) return;
        const sort = button.getAttribute('data-sort');
        state.sortDir = sort === state.sortBy && state.sortDir === 'asc' ? 'desc' : 'asc';
        state.sortBy = sort;
        state.page = 1;
        load();
    });
    prev.addEventListener('click', function () {
        state.page = Math.max(1, state.page - 1);
        load();
    });
    next.addEventListener('click', function () {
        state.page += 1;
        load();
    });

    loadServers();
    load();
})();
