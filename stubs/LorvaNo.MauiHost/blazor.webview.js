// Stand-in of MAUI's blazor.webview.js, which the app's index.html loads: it starts Blazor Server over a
// connection to the host and adds the main page's root components to the elements their selectors name.
(() => {
    const server = document.createElement('script');
    server.src = '_framework/blazor.server.js';
    server.setAttribute('autostart', 'false');
    server.onload = async () => {
        await Blazor.start();
        for (const root of await (await fetch('_webview/root-components')).json()) {
            const element = document.querySelector(root.selector);
            element.replaceChildren();
            await Blazor.rootComponents.add(element, root.selector, {});
        }
    };
    document.body.appendChild(server);
})();
