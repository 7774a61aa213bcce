// Every [data-print] control prints the page. The layout loads this file in the head before the
// body exists, so clicks are handled on the document.
(function () {
    'use strict';
    document.addEventListener('click', function (event) {
        const control = event.target instanceof Element && event.target.closest('[data-print]');
        if (!control) return;
        event.preventDefault();
        window.print();
    });
})();
