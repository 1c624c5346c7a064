/* The data tables' pager (CynedexDataTable.js): how many pages the rows fill, and the page numbers to offer, at most
   seven around the current one (pages are 1-based; a page size of 0 means the rows are not paged). */
var Pagination = {
    count: function (pageSize, total) {
        return pageSize > 0 ? Math.max(1, Math.ceil(total / pageSize)) : 1;
    },
    pages: function (page, pageSize, total) {
        var count = Pagination.count(pageSize, total), first = Math.max(1, Math.min(page - 3, count - 6)), list = [];
        for (var p = first; p <= Math.min(count, first + 6); p++)
            list.push(p);
        return list;
    }
};
