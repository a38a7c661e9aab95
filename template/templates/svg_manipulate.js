function htmlEncode(text) {
    var element = document.createElement("div");
    element.textContent = text;
    return element.innerHTML;
}

// The web server replaces each read tag in update.dat by the variable's value.
function update() {
    var request = new XMLHttpRequest();
    request.open("GET", "update.dat", true);
    request.onload = function () {
        var results = request.responseText.split(" ");
        try {
#WRITE_UPDATECALLBACK_VAR_HERE#
        } catch (e) {
            // ForceUpdate throws while the shown diagram has no value element.
        }
    };
    request.send();
}
#WRITE_FORCEUPDATE_HERE#

window.addEventListener("load", function () {
    setInterval(update, 500);
});
