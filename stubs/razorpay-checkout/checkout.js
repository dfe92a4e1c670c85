// Stand-in for Razorpay's browser checkout (checkout.razorpay.com/v1/checkout.js), which cannot be
// reached from this machine. It takes no payment: open() reports the payment as failed, so an order
// stays unpaid. The web server serves this folder at /razorpay-stub/, and the setting
// Razorpay:CheckoutScriptUrl points the pages at it.
window.Razorpay = function (options) {
    const handlers = {};
    this.on = function (event, callback) { handlers[event] = callback; };
    this.open = function () {
        setTimeout(function () {
            const failed = handlers['payment.failed'];
            const error = {
                code: 'BAD_REQUEST_ERROR',
                description: 'Payment not completed: the Razorpay checkout is not available on this machine.',
                metadata: { order_id: options.order_id }
            };
            if (failed) failed({ error: error });
            else if (options.modal && options.modal.ondismiss) options.modal.ondismiss();
        }, 0);
    };
};
