// Key listing and counting for the browser's sessionStorage, imported by SessionStorageInterop.
export const SessionStorageInterop = {
    getAllKeys() {
        return Array.from({ length: sessionStorage.length }, (_, i) => sessionStorage.key(i));
    },
    count() {
        return sessionStorage.length;
    }
};
