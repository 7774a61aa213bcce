// Server administration page: every /api/nodes action, with the admin key kept for this tab and
// sent as X-Node-Admin-Key.
(function () {
    'use strict';
    const root = document.getElementById('nodes-root');
    if (!root) return;

    const base = (document.querySelector('meta[name="app-root"]') || {}).content || '/';
    const locale = root.getAttribute('data-locale') || undefined;
    const storageKey = 'speedwan-node-admin-key';
    const number = new Intl.NumberFormat(locale, { maximumFractionDigits: 2 });
    const coordinate = new Intl.NumberFormat(locale, { maximumFractionDigits: 6 });
    const dateTime = new Intl.DateTimeFormat(locale, { dateStyle: 'short', timeStyle: 'short' });
    const byId = function (id) { return document.getElementById(id); };
    const keyForm = byId('nodes-key-form');
    const admin = byId('nodes-admin');
    const errorBox = byId('nodes-error');
    const status = byId('nodes-status');
    const forget = byId('nodes-forget');
    const autoApprove = byId('nodes-auto-approve');
    const form = byId('nodes-form');
    const nodeRows = byId('nodes-rows');
    const pendingRows = byId('nodes-pending');
    const older = byId('nodes-older');
    const pageSize = 100;
    let nodes = [];
    let smallestPending = null;

    // The dictionary lookup of localization.js, which the page loads first.
    const t = window.t;

    // Times without a zone designator are UTC.
    function when(value) {
        if (!value) return '–';
        return dateTime.format(new Date(/(Z|[+-]\d\d:\d\d)$/i.test(value) ? value : value + 'Z'));
    }

    function figure(value) {
        return value === null || value === undefined ? '–' : number.format(value);
    }

    function errorKey(status, body) {
        if (status === 401) return 'error.unauthorized';
        if (status === 404) return 'error.notFound';
        if (status === 429) return 'error.tooManyRequests';
        // 503 adminKeyConfigLength, 403 adminHttpsRequired, 400 invalidNodeUrl / invalidNodeDetails.
        if (body && typeof body.error === 'string' && (window.SpeedWanWords || {})['error.' + body.error]) return 'error.' + body.error;
        // A 400 without a code is a field the model validation refused.
        return status === 400 ? 'error.invalidNodeDetails' : 'error.generic';
    }

    async function api(path, method, body) {
        const init = { method: method || 'GET', headers: { Accept: 'application/json', 'X-Node-Admin-Key': sessionStorage.getItem(storageKey) || '' } };
        if (body !== undefined) {
            init.body = JSON.stringify(body);
            init.headers['Content-Type'] = 'application/json';
        }
        let response;
        try {
            response = await fetch(base + 'api/nodes' + path, init);
        } catch {
            throw new Error('error.generic');
        }
        let data = null;
        try {
            data = await response.json();
        } catch {
            // Some answers have no body.
        }
        if (!response.ok) throw new Error(errorKey(response.status, data));
        return data;
    }

    function fail(error) {
        const key = error && /^error\./.test(error.message) ? error.message : 'error.generic';
        status.textContent = '';
        errorBox.textContent = t(key);
        errorBox.hidden = false;
        if (key === 'error.unauthorized') lock();
    }

    function done(key) {
        errorBox.hidden = true;
        status.textContent = t(key);
    }

    function lock() {
        sessionStorage.removeItem(storageKey);
        admin.hidden = true;
        forget.hidden = true;
        keyForm.hidden = false;
    }

    function cell(row, content, className) {
        const td = document.createElement('td');
        if (content instanceof Node) td.appendChild(content); else td.textContent = content;
        if (className) td.className = className;
        row.appendChild(td);
        return td;
    }

    function button(key, action, id, quiet) {
        const control = document.createElement('button');
        control.type = 'button';
        control.className = quiet ? 'button' : 'button button-primary';
        control.textContent = t(key);
        control.setAttribute('data-action', action);
        control.setAttribute('data-id', id);
        return control;
    }

    function sponsor(name, url) {
        if (!url || !/^https?:\/\//i.test(url)) return name || '–';
        const link = document.createElement('a');
        link.href = url;
        link.rel = 'noopener';
        link.target = '_blank';
        link.textContent = name || url;
        return link;
    }

    function place() {
        return Array.prototype.filter.call(arguments, Boolean).join(', ') || '–';
    }

    async function refreshNodes() {
        const [list, activity] = await Promise.all([api(''), api('/activity')]);
        nodes = list;
        nodeRows.replaceChildren();
        for (const node of list) {
            const seen = activity[node.id] || {};
            const row = document.createElement('tr');
            cell(row, String(node.id));
            cell(row, node.name);
            cell(row, place(node.city, node.country));
            cell(row, node.url, 'mono');
            cell(row, sponsor(node.sponsorName, node.sponsorUrl));
            cell(row, t(node.isActive ? 'nodes.active' : 'nodes.inactive'));
            cell(row, when(seen.registeredAt));
            cell(row, when(seen.approvedAt));
            cell(row, figure(seen.completedTests), 'num');
            const actions = cell(row, '', 'actions');
            actions.append(
                button('nodes.edit', 'edit', node.id, true),
                button(node.isActive ? 'nodes.deactivate' : 'nodes.activate', 'state', node.id, true),
                button('nodes.stats', 'stats', node.id, true),
                button('nodes.remove', 'remove', node.id, true));
            nodeRows.appendChild(row);
        }
        byId('nodes-empty').hidden = list.length > 0;
    }

    async function loadPending(more) {
        // "Older" asks for the registrations below the smallest id shown.
        more = more && smallestPending !== null;
        const list = await api('/registrations' + (more ? '?before=' + smallestPending : ''));
        if (!more) pendingRows.replaceChildren();
        for (const item of list) {
            const row = document.createElement('tr');
            row.setAttribute('data-registration', item.id);
            cell(row, String(item.id));
            cell(row, when(item.createdAt));
            cell(row, item.name);
            cell(row, place(item.city, item.country) + ' (' + coordinate.format(item.latitude) + ', ' + coordinate.format(item.longitude) + ')');
            cell(row, item.endpoint, 'mono');
            cell(row, sponsor(item.sponsorName, item.sponsorUrl));
            cell(row, item.contact);
            cell(row, '', 'actions').append(
                button('nodes.approve', 'approve', item.id, false),
                button('nodes.reject', 'reject', item.id, true));
            pendingRows.appendChild(row);
        }
        const shown = Array.from(pendingRows.rows, function (row) { return Number(row.getAttribute('data-registration')); });
        smallestPending = shown.length ? Math.min.apply(null, shown) : null;
        older.hidden = list.length < pageSize;
        byId('nodes-pending-empty').hidden = pendingRows.rows.length > 0;
    }

    async function open() {
        try {
            const settings = await api('/settings');
            await refreshNodes();
            await loadPending(false);
            autoApprove.checked = settings.autoApprove;
            keyForm.hidden = true;
            admin.hidden = false;
            forget.hidden = false;
        } catch (error) {
            fail(error);
        }
    }

    function field(name) {
        return form.elements.namedItem(name);
    }

    function edit(node) {
        const values = node || { id: 0, name: '', url: '', city: '', country: '', lat: null, lng: null, sponsorName: '', sponsorUrl: '', sortOrder: 0, isActive: true };
        field('id').value = values.id;
        field('name').value = values.name;
        field('url').value = values.url;
        field('city').value = values.city || '';
        field('country').value = values.country || '';
        field('latitude').value = values.lat === null || values.lat === undefined ? '' : values.lat;
        field('longitude').value = values.lng === null || values.lng === undefined ? '' : values.lng;
        field('sponsorName').value = values.sponsorName || '';
        field('sponsorUrl').value = values.sponsorUrl || '';
        field('sortOrder').value = values.sortOrder;
        field('isActive').checked = values.isActive;
        byId('nodes-form-title').textContent = node ? t('nodes.editTitle', { name: node.name }) : t('nodes.addTitle');
        form.hidden = false;
        form.scrollIntoView({ block: 'start' });
        field('name').focus();
    }

    async function showStatistics(node) {
        const data = await api('/statistics' + (node ? '?hostId=' + node.id : ''));
        byId('nodes-stats-title').textContent = node ? t('nodes.statsFor', { name: node.name }) : t('nodes.statsAllTitle');
        byId('nodes-stats-total').textContent = t('nodes.statsTotal', { count: number.format(data.total) });
        const rows = byId('nodes-stats-rows');
        rows.replaceChildren();
        for (const item of data.places) {
            const row = document.createElement('tr');
            cell(row, item.country || t('nodes.unknownPlace'));
            cell(row, item.city || t('nodes.unknownPlace'));
            cell(row, figure(item.tests), 'num');
            cell(row, figure(item.share), 'num');
            cell(row, figure(item.avgDownload), 'num');
            cell(row, figure(item.avgUpload), 'num');
            rows.appendChild(row);
        }
        const section = byId('nodes-stats');
        section.hidden = false;
        section.scrollIntoView({ block: 'start' });
    }

    keyForm.addEventListener('submit', function (event) {
        event.preventDefault();
        const input = keyForm.elements.namedItem('key');
        sessionStorage.setItem(storageKey, input.value);
        input.value = '';
        errorBox.hidden = true;
        open();
    });

    forget.addEventListener('click', function () {
        lock();
        errorBox.hidden = true;
        status.textContent = '';
    });

    autoApprove.addEventListener('change', async function () {
        try {
            await api('/settings', 'POST', { autoApprove: autoApprove.checked });
            done(autoApprove.checked ? 'nodes.autoApproveOn' : 'nodes.autoApproveOff');
        } catch (error) {
            autoApprove.checked = !autoApprove.checked;
            fail(error);
        }
    });

    byId('nodes-add').addEventListener('click', function () { edit(null); });
    byId('nodes-cancel').addEventListener('click', function () { form.hidden = true; });
    byId('nodes-stats-all').addEventListener('click', function () { showStatistics(null).catch(fail); });

    byId('nodes-normalize').addEventListener('click', async function () {
        try {
            const data = await api('/normalize', 'POST', { url: field('url').value.trim() });
            field('url').value = data.url;
            done('nodes.normalized');
        } catch (error) {
            fail(error);
        }
    });

    form.addEventListener('submit', async function (event) {
        event.preventDefault();
        const optional = function (name) { return field(name).value.trim() || null; };
        const decimal = function (name) { return field(name).value === '' ? null : Number(field(name).value); };
        try {
            await api('', 'POST', {
                id: Number(field('id').value) || 0,
                name: field('name').value.trim(),
                url: field('url').value.trim(),
                city: optional('city'),
                country: optional('country'),
                latitude: decimal('latitude'),
                longitude: decimal('longitude'),
                sponsorName: optional('sponsorName'),
                sponsorUrl: optional('sponsorUrl'),
                sortOrder: parseInt(field('sortOrder').value, 10) || 0,
                isActive: field('isActive').checked
            });
            form.hidden = true;
            await refreshNodes();
            done('nodes.saved');
        } catch (error) {
            fail(error);
        }
    });

    nodeRows.addEventListener('click', async function (event) {
        const control = event.target.closest('[data-action]');
        if (!control) return;
        const node = nodes.find(function (item) { return String(item.id) === control.getAttribute('data-id'); });
        if (!node) return;
        try {
            switch (control.getAttribute('data-action')) {
                case 'edit':
                    edit(node);
                    return;
                case 'stats':
                    await showStatistics(node);
                    return;
                case 'state':
                    await api('/' + node.id + '/state', 'POST', { isActive: !node.isActive });
                    await refreshNodes();
                    done(node.isActive ? 'nodes.deactivated' : 'nodes.activated');
                    return;
                case 'remove':
                    if (!window.confirm(t('nodes.confirmRemove', { name: node.name }))) return;
                    await api('/' + node.id, 'DELETE');
                    await refreshNodes();
                    done('nodes.removed');
                    return;
            }
        } catch (error) {
            fail(error);
            // The node was removed meanwhile: show the list as it is now.
            if (error.message === 'error.notFound') refreshNodes().catch(function () { });
        }
    });

    pendingRows.addEventListener('click', async function (event) {
        const control = event.target.closest('[data-action]');
        if (!control) return;
        const approve = control.getAttribute('data-action') === 'approve';
        const id = control.getAttribute('data-id');
        try {
            await api('/registrations/' + id + '/review', 'POST', { approve: approve });
            control.closest('tr').remove();
            byId('nodes-pending-empty').hidden = pendingRows.rows.length > 0;
            if (approve) await refreshNodes();
            done(approve ? 'nodes.approvedDone' : 'nodes.rejectedDone');
        } catch (error) {
            fail(error);
        }
    });

    older.addEventListener('click', function () {
        loadPending(true).catch(fail);
    });

    if (sessionStorage.getItem(storageKey)) open();
})();
