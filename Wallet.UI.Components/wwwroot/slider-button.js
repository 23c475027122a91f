// Swipe-to-confirm for the SwipeButton component. Dragging the round handle to the end of the
// .swipe-btn element shows the loader and calls the component's onConfirmClick; the component
// then asks for ResetUI, which calls resetUI here. The component renders after this module is
// created, so the element is looked up until it is there.

export function createSwipeButton(dotnetRef) {
    return new SwipeButton(dotnetRef);
}

class SwipeButton {
    constructor(dotnetRef) {
        this.dotnetRef = dotnetRef;
        this.offset = 0;
        this.waitForElement();
    }

    waitForElement() {
        const root = document.querySelector('.swipe-btn');
        if (!root) {
            setTimeout(() => this.waitForElement(), 50);
            return;
        }
        this.root = root;
        this.handle = root.querySelector('.swipe-btn-touch-element');
        this.text = root.querySelector('.swipe-btn-text');
        this.loading = root.querySelector('.swipe-btn-loading');
        this.handle.addEventListener('pointerdown', e => this.onDown(e));
        this.handle.addEventListener('pointermove', e => this.onMove(e));
        this.handle.addEventListener('pointerup', e => this.onUp(e));
        this.handle.addEventListener('pointercancel', () => this.resetUI());
    }

    maxOffset() {
        return this.handle.parentElement.clientWidth - this.handle.offsetWidth;
    }

    onDown(e) {
        if (this.busy) return;
        // No text selection or native drag, which would cancel the pointer.
        e.preventDefault();
        this.startX = e.clientX - this.offset;
        this.dragging = true;
        this.handle.setPointerCapture(e.pointerId);
    }

    onMove(e) {
        if (!this.dragging) return;
        this.offset = Math.min(Math.max(e.clientX - this.startX, 0), this.maxOffset());
        this.handle.style.transform = `translateX(${this.offset}px)`;
        this.text.style.opacity = String(1 - this.offset / this.maxOffset());
    }

    async onUp() {
        if (!this.dragging) return;
        this.dragging = false;
        // Let go short of the end: the handle slides back.
        if (this.offset < this.maxOffset() * 0.9) {
            this.resetUI();
            return;
        }
        this.busy = true;
        this.handle.style.opacity = '0';
        this.text.style.opacity = '0';
        this.loading.style.display = 'block';
        try {
            await this.dotnetRef.invokeMethodAsync('onConfirmClick');
        } finally {
            await this.dotnetRef.invokeMethodAsync('ResetUI').catch(() => this.resetUI());
        }
    }

    resetUI() {
        this.busy = false;
        this.dragging = false;
        this.offset = 0;
        this.handle.style.transform = '';
        this.handle.style.opacity = '';
        this.text.style.opacity = '';
        this.loading.style.display = '';
    }
}
