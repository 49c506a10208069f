// Functions that the pages call through IJSRuntime.
function setItem(key, value) {
    localStorage.setItem(key, value);
    return true;
}

function getItem(key) {
    return localStorage.getItem(key);
}

function removeItem(key) {
    localStorage.removeItem(key);
}

async function copyUrl(url) {
    try {
        await navigator.clipboard.writeText(url);
        return true;
    } catch {
        return false;
    }
}

function openSwagger(url) {
    window.open(url, "_blank");
}
