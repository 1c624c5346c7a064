// The portal's selector lists as Chosen widgets (chosen.jquery.min.js): each list whose class starts with
// "chosen-select" (the account and product selectors' "chosen-select", the tag selector's
// "chosen-select-tag-items-<type>") becomes a widget on load, and again after an update panel's partial post-back
// has put a new list in its place. Options that carry a data-category (the tag selector's owner, sorted together)
// are grouped under it; the list's data-placeholder is the empty widget's text, its first empty item (single
// selection) lets the choice be cleared, and a change posts back as the list's AutoPostBack does.
(function ($) {
    function groupByCategory(list) {
        var group = null, category = null;
        list.children('option').each(function () {
            var option = $(this), name = option.attr('data-category');
            if (!name) { group = null; category = null; return; }
            if (name !== category) {
                category = name;
                group = $('<optgroup/>').attr('label', name).insertBefore(option);
            }
            group.append(option);
        });
    }

    function apply() {
        if (!$.fn.chosen) return;
        $('select[class^="chosen-select"], select[class*=" chosen-select"]').each(function () {
            var list = $(this);
            if (list.data('chosen')) return;
            groupByCategory(list);
            var width = parseInt(this.style.width, 10) > 0 ? this.style.width : '100%';
            list.chosen({ allow_single_deselect: true, search_contains: true, width: width });
        });
    }

    $(apply);
    if (window.Sys && Sys.WebForms && Sys.WebForms.PageRequestManager) {
        Sys.WebForms.PageRequestManager.getInstance().add_endRequest(apply);
    }
})(jQuery);
