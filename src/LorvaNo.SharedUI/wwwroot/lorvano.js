// Functions the SharedUI pages call through IJSRuntime.
window.reportInterop = {
    // Prints only the element that matches the selector, under the given title.
    printSection: function (title, selector) {
        const section = document.querySelector(selector);
        if (!section) { window.print(); return; }
        const styles = Array.from(document.querySelectorAll('link[rel="stylesheet"], style')).map(s => s.outerHTML).join('');
        const win = window.open('', '_blank');
        win.document.write(`<!DOCTYPE html><html><head><title>${title}</title>${styles}</head><body><h3>${title}</h3>${section.outerHTML}</body></html>`);
        win.document.close();
        win.focus();
        win.onload = () => { win.print(); win.close(); };
    },
    // Saves the rows (arrays of cell texts) as a CSV file.
    downloadCsv: function (fileName, rows) {
        const quote = v => {
            const text = v === null || v === undefined ? '' : String(v);
            return /[",\r\n]/.test(text) ? '"' + text.replace(/"/g, '""') + '"' : text;
        };
        const csv = rows.map(r => r.map(quote).join(',')).join('\r\n');
        const url = URL.createObjectURL(new Blob(['\uFEFF' + csv], { type: 'text/csv;charset=utf-8' }));
        const a = document.createElement('a');
        a.href = url;
        a.download = fileName;
        document.body.appendChild(a);
        a.click();
        a.remove();
        setTimeout(() => URL.revokeObjectURL(url), 1000);
    }
};

window.razorpayInterop = {
    loadScript: function () {
        if (window.Razorpay) return Promise.resolve();
        return new Promise((resolve, reject) => {
            const script = document.createElement('script');
            script.src = window.razorpayCheckoutScriptUrl || 'https://checkout.razorpay.com/v1/checkout.js';
            script.onload = resolve;
            script.onerror = () => reject(new Error('The Razorpay checkout could not be loaded.'));
            document.head.appendChild(script);
        });
    },
    // Opens the Razorpay checkout and reports the outcome to PaymentSuccess or PaymentFailed.
    checkout: async function (options, dotNetRef) {
        try {
            await window.razorpayInterop.loadScript();
        } catch (e) {
            await dotNetRef.invokeMethodAsync('PaymentFailed', e.message);
            return;
        }
        const rzp = new window.Razorpay(Object.assign({}, options, {
            handler: response => dotNetRef.invokeMethodAsync('PaymentSuccess', response),
            modal: { ondismiss: () => dotNetRef.invokeMethodAsync('PaymentFailed', 'Payment was cancelled.') }
        }));
        rzp.on('payment.failed', r => dotNetRef.invokeMethodAsync('PaymentFailed', (r && r.error && r.error.description) || 'Payment failed.'));
        rzp.open();
    }
};
