// The site's own helpers that the pages' inline scripts call, over the libraries build.sh fetches
// (jQuery, jQuery UI, noty 2.x, jquery-i18n), loaded after them.
var siteRoot = document.currentScript.src.replace(/js\/site\.js[^\/]*$/, '');

// $.i18n._ (where the page loads jquery-i18n): a key's text in the site's language file
// (lang/lang_<code>.cfg for the page's lang, a tab between key and text on each line), else the key.
if ($.i18n) {
    if (document.documentElement.lang) {
        $.get(siteRoot + 'lang/lang_' + document.documentElement.lang + '.cfg', function (text) {
            $.each(text.split('\n'), function (i, line) {
                var tab = line.indexOf('\t');
                if (tab > 0) $.i18n.map[line.substring(0, tab)] = $.trim(line.substring(tab + 1));
            });
        }, 'text');
    }
    $.i18n._ = function (key) {
        return $.i18n.map[key] != null ? $.i18n.map[key] : key;
    };
}

$.fn.exists = function () {
    return this.length > 0;
};

// $.noty({ text: ... }): noty 2.x's notification; $.noty keeps its own members.
$.noty = $.extend(function (options) { return noty(options); }, $.noty);

// $noty.html: a modal noty with the message (a text, or a form whose scripts run once it is on the
// page) and the buttons, each onClick given the noty; callback.onShow runs after the message is in.
var $noty = {
    html: function (options) {
        var callback = options.callback || {};
        return noty({ layout: 'center', modal: true, closeWith: ['button'], buttons: options.buttons,
            callback: { onShow: function () {
                this.$bar.find('.noty_text').append(options.message);
                if (callback.onShow) callback.onShow.apply(this);
            } } });
    }
};

// TableLib: a page's table, given to init with its elements (the table; the page and action that
// store a cell's new value): a cell's column and the table's loading sign.
var TableLib = {
    table: { cellIndex: function (cell) { return cell.cellIndex; } },
    loading: $(),
    init: function (elements) {
        this.elements = elements;
        this.element = $(elements.table);
        this.loading = this.element.find('.loading');
    }
};
// The performance scanning targets' table (Scanning/PerformanceScanning/Default.aspx).
var perfMgTableElements = { table: '#tblPerformanceScanning', url: 'PerformanceActions.aspx', action: 'TblPerformanceTargets' };

// nlAddRows: a row per array of cells (HTML) at the end of the table's body.
function nlAddRows(rows, table) {
    $.each(rows, function (i, cells) {
        var tr = $('<tr/>').appendTo(table.element.find('tbody'));
        $.each(cells, function (j, cell) { $('<td/>').html(cell).appendTo(tr); });
    });
}

function nlRemoveRow(row, table) {
    $(row).remove();
}

// nlToggleEditState: a cell's text in an input; on leaving it, the text again and, when changed,
// posted as Value (the row's data-id as TargetId) to the table's action.
function nlToggleEditState(cell, table) {
    var td = $(cell), value = td.text();
    if (td.find('input').exists()) return;
    $('<input type="text"/>').val(value).appendTo(td.empty()).blur(function () {
        var text = $(this).val();
        td.text(text);
        if (text != value) $.post(table.elements.url, { action: table.elements.action, TargetId: td.closest('tr').attr('data-id'), Value: text });
    });
}

// The credentials a dialog page (SelectCredential.aspx) has chosen.
var selectedrows = [];

// LoadPopup: url's page in the dialog #DialogLoader (jQuery UI); its first button posts the
// dialog's form to actionurl, where one is given, and shows the answer; the second closes it.
function LoadPopup(url, actionurl) {
    selectedrows = [];
    $('#DialogLoader').remove();
    $('<div id="DialogLoader"/>').dialog({ modal: true, width: 600, buttons: [
        { text: 'OK', click: function () {
            if (actionurl) $.post(actionurl, $(this).find('form').serialize(), function (data) { $('#DialogLoader').html(data); });
        } },
        { text: 'Cancel', click: function () { $(this).dialog('close'); } }
    ] }).load(url);
}

function ShowError(message) {
    alert(message);
}
