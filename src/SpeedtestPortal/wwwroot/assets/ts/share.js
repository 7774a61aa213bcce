// Every [data-share] control shares its data-share-url (or this page's address): through the Web
// Share API where the browser has it, else by copying the address with a short confirmation.
(function () {
    'use strict';

    // The dictionary lookup of localization.js, which the page loads first.
    const t = window.t;

    function copy(text) {
        if (navigator.clipboard && window.isSecureContext) {
            return navigator.clipboard.writeText(text);
        }
        // Plain http outside localhost has no clipboard API.
        const area = document.createElement('textarea');
        area.value = text;
        area.setAttribute('readonly', '');
        area.style.position = 'fixed';
        area.style.opacity = '0';
        document.body.appendChild(area);
        area.select();
        const copied = document.execCommand('copy');
        area.remove();
        return copied ? Promise.resolve() : Promise.reject(new Error('copy'));
    }

    function notify(control, key) {
        let note = control.nextElementSibling;
        if (!note || !note.hasAttribute('data-share-note')) {
            note = document.createElement('span');
            note.className = 'share-note';
            note.setAttribute('data-share-note', '');
            note.setAttribute('role', 'status');
            control.after(note);
        }
        note.textContent = t(key);
        clearTimeout(note.timer);
        note.timer = setTimeout(function () { note.textContent = ''; }, 3000);
    }

    document.addEventListener('click', async function (event) {
        const control = event.target instanceof Element && event.target.closest('[data-share]');
        if (!control) return;
        event.preventDefault();
        const url = new URL(control.getAttribute('data-share-url') || location.href, location.href).href;
        if (navigator.share) {
            try {
                await navigator.share({ title: document.title, url: url });
                return;
            } catch (error) {
                // The visitor closed the share sheet; anything else falls back to copying.
                if (error && error.name === 'AbortError') return;
            }
        }
        try {
            await copy(url);
            notify(control, 'share.copied');
        } catch {
            notify(control, 'share.copyFailed');
        }
    });
})();
