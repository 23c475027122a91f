// Camera QR scanning for the QRCodeScanner component over html5-qrcode. Its browser bundle is
// loaded by the page (<script src="_content/Wallet.UI.Components/lib/html5-qrcode.min.js">),
// which defines the global Html5Qrcode. A decoded code goes to the component's OnCodeCallback.

function html5Qrcode() {
    return window.Html5Qrcode ?? window.__Html5QrcodeLibrary__.Html5Qrcode;
}

export function createNewScanner() {
    return new Scanner();
}

export class Scanner {
    static async getCameras() {
        const cameras = await html5Qrcode().getCameras();
        return cameras.map(c => ({ id: c.id, label: c.label }));
    }

    initialize(dotnetRef, containerId) {
        this.dotnetRef = dotnetRef;
        this.containerId = containerId;
    }

    async start() {
        // The component asks to start before its container is rendered.
        while (!document.getElementById(this.containerId) && !this.disposed) {
            await new Promise(resolve => setTimeout(resolve, 50));
        }
        if (this.disposed) return;
        this.reader = new (html5Qrcode())(this.containerId);
        try {
            await this.reader.start({ facingMode: 'environment' }, { fps: 10, qrbox: 250 },
                (decodedText, decodedResult) => this.onCode(decodedText, decodedResult));
        } catch (e) {
            // No camera or no permission: the page still offers pasting a code.
            console.error(e);
        }
        // Left the page while the camera was starting.
        if (this.disposed) await this.stop();
    }

    onCode(decodedText, decodedResult) {
        // The camera keeps decoding the same code on every frame; it is passed on once.
        if (decodedText === this.lastText) return;
        this.lastText = decodedText;
        this.dotnetRef.invokeMethodAsync('OnCodeCallback', decodedText, JSON.stringify(decodedResult));
    }

    async stop() {
        // getState(): 2 scanning, 3 paused; stop() throws in any other state.
        if (this.reader?.getState() >= 2) await this.reader.stop();
    }

    async dispose() {
        this.disposed = true;
        await this.stop();
        this.reader?.clear();
    }
}
