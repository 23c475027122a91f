// Key listing and counting for the browser's localStorage, imported by LocalStorageInterop.
export const LocalStorageInterop = {
    getAllKeys() {
        return Array.from({ length: localStorage.length }, (_, i) => localStorage.key(i));
    },
    count() {
        return localStorage.length;
    }
};
