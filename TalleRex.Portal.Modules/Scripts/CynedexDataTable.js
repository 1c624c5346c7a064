/* The portal's data table (SkinControls/CynedexDataTable.ascx; served as the portal assembly's web resource
   TalleRex.Portal.Scripts.CynedexDataTable.js). Each element marked data-mspctable gets a Knockout view model that
   loads the table's rows from its API address (a Web API controller, or DataTableHandler.ashx, answering a
   PageDataTableModel) with the page's query string, the paging, sorting and search state and the values of the
   table's filter inputs; shows each cell's items by their Type; raises a row command by posting the form with
   "Comand=X;Argument=Y" in the table's command field; keeps its state in the CurrentState field across
   post-backs; and reloads from the address a page's script hands the element's reload(apiUrl). */
(function () {
    var itemTemplate =
        '<!-- ko if: Type === "text" --><span data-bind="html: Text, css: CssClass, attr: { title: Tooltip }"></span><!-- /ko -->' +
        '<!-- ko if: Type === "async-text" --><span data-bind="html: Text, css: CssClass, style: { color: Color }, attr: { title: Tooltip }"></span><!-- /ko -->' +
        '<!-- ko if: Type === "br" --><br /><!-- /ko -->' +
        '<!-- ko if: Type === "nbsp" -->&nbsp;<!-- /ko -->' +
        '<!-- ko if: Type === "icon" --><i data-bind="attr: { \'class\': ClassIcon + \' \' + CssClass, title: Tooltip }, style: { color: Color }"></i><!-- /ko -->' +
        '<!-- ko if: Type === "image" || Type === "async-image" || Type === "async-driver-letter" || Type === "async-space-usages" || Type === "async-tags" -->' +
        '<img data-bind="attr: { src: Src, alt: $data.Alt, title: Tooltip, onclick: $data.OnClick }, css: CssClass" /><!-- /ko -->' +
        '<!-- ko if: Type === "p" --><p data-bind="css: CssClass, template: { name: \'cynedex-data-table-item\', foreach: Items }"></p><!-- /ko -->' +
        '<!-- ko if: Type === "popover" --><span data-bind="css: CssClass, attr: { title: Comment }, template: { name: \'cynedex-data-table-item\', foreach: Items }"></span><!-- /ko -->' +
        '<!-- ko if: Type === "link" || Type === "modal-link" || Type === "action-link" -->' +
        '<a data-bind="attr: { href: Disabled ? null : $root.href($data), target: OpenInNewWindow ? \'_blank\' : null, title: Tooltip }, css: CssClass, template: { name: \'cynedex-data-table-item\', foreach: Items }"></a><!-- /ko -->' +
        '<!-- ko if: Type === "js-link" --><a href="#" data-bind="click: $root.jsLink, css: CssClass, attr: { title: Tooltip }, template: { name: \'cynedex-data-table-item\', foreach: Items }"></a><!-- /ko -->' +
        '<!-- ko if: Type === "row-command" --><a href="#" data-bind="click: $root.rowCommand, css: CssClass, attr: { title: Tooltip }, template: { name: \'cynedex-data-table-item\', foreach: Items }"></a><!-- /ko -->' +
        '<!-- ko if: Type === "row-button-command" --><button type="button" data-bind="click: $root.rowCommand, css: CssClass, attr: { title: Tooltip }, template: { name: \'cynedex-data-table-item\', foreach: Items }"></button><!-- /ko -->' +
        '<!-- ko if: Type === "input" --><input data-bind="attr: { type: InputType || \'text\', name: Name, value: Value, readonly: Readonly, checked: Checked }, css: CssClass" /><!-- /ko -->' +
        '<!-- ko if: Type === "dropdown" --><select data-bind="attr: { name: Name }, css: CssClass, foreach: Items">' +
        '<option data-bind="attr: { value: Value, selected: $parent.CurrentState && $parent.CurrentState.Value === Value }, text: Text"></option></select><!-- /ko -->';

    function DataTable(root) {
        var self = this, data = root.dataset;
        var stateField = document.getElementById(data.mspctableState);
        var commandField = document.getElementById(data.mspctableCommand);

        self.columns = JSON.parse(data.mspctableColumns || '[]');
        self.columns.forEach(function (column) { column.visible = ko.observable(column.visibleColumn); });
        self.rows = ko.observableArray([]);
        self.message = ko.observable(null);
        self.page = ko.observable(1);
        self.pageSize = ko.observable(parseInt(data.mspctablePagesize, 10) || 0);
        self.total = ko.observable(0);
        self.sortColumn = ko.observable(data.mspctableSort || '');
        self.sortWay = ko.observable('asc');
        self.query = ko.observable('');
        self.pageCount = ko.computed(function () { return Pagination.count(self.pageSize(), self.total()); });
        self.pages = ko.computed(function () { return Pagination.pages(self.page(), self.pageSize(), self.total()); });

        if (stateField && stateField.value) {
            var state = JSON.parse(stateField.value);
            self.page(state.page); self.sortColumn(state.sortColumn); self.sortWay(state.sortWay); self.query(state.query);
        }

        // The header cells' bindings (CynedexDataTable.ConfigureTable): sorting and the columns' visibility.
        // A row's cells stand for the columns the markup shows (Visible), in order; a cell hides with its column.
        var visibleColumns = self.columns.filter(function (column) { return column.visibleColumn; });
        self.cellVisible = function (index) {
            var column = visibleColumns[index];
            return !column || column.visible();
        };
        self.getColumn = function (name) {
            return self.columns.filter(function (column) { return column.propertyName === name; })[0] || { visible: true };
        };
        self.getSortColumnClass = function (name) {
            return name && name === self.sortColumn() ? 'sorting_' + self.sortWay() : '';
        };
        self.sort = function (name) {
            self.sortWay(name === self.sortColumn() && self.sortWay() === 'asc' ? 'desc' : 'asc');
            self.sortColumn(name);
            self.goTo(1);
        };
        self.checkAll = function (model, event) {
            root.querySelectorAll('tbody input[type=checkbox]').forEach(function (box) { box.checked = event.target.checked; });
            return true;
        };
        self.goTo = function (page) {
            self.page(Math.min(Math.max(page, 1), self.pageCount()));
            self.load();
        };
        self.previous = function () { self.goTo(self.page() - 1); };
        self.next = function () { self.goTo(self.page() + 1); };
        self.searchKey = function (model, event) {
            if (event.keyCode !== 13) return true;
            self.goTo(1);
            return false;
        };

        // The cells' items.
        self.href = function (item) {
            if (!item.Params || !item.Params.length) return item.Link;
            return item.Link + (item.Link.indexOf('?') < 0 ? '?' : '&') + item.Params.map(function (p) {
                return encodeURIComponent(p.Key) + '=' + encodeURIComponent(p.Value);
            }).join('&');
        };
        self.jsLink = function (item) {
            window[item.Func].apply(window, item.Args || []);
        };
        self.rowCommand = function (item) {
            if (item.Confirmation && !window.confirm(item.Confirmation)) return;
            commandField.value = 'Comand=' + item.Command + ';Argument=' + item.Argument;
            commandField.form.submit();
        };
        self.rowRendered = function (elements, row) {
            if (data.mspctableOnrowload) window[data.mspctableOnrowload](elements, row);
        };

        // The request: the page's query string, the API address's own parameters, the table's state, the filters.
        self.load = function () {
            var url = new URL(data.mspctableApiurl, window.location.href);
            var params = new URLSearchParams(window.location.search);
            // The server reads its parameters by name whatever their case (SpaceId is SpaceID): the API address's replace the page's.
            url.searchParams.forEach(function (value, key) {
                Array.from(params.keys()).forEach(function (name) { if (name.toLowerCase() === key.toLowerCase()) params.delete(name); });
                params.set(key, value);
            });
            params.set('Page', self.page());
            if (self.pageSize()) params.set('PageSize', self.pageSize());
            params.set('SortColumn', self.sortColumn());
            params.set('SortWay', self.sortWay());
            params.set('Query', self.query());
            var setFilter = function (input) {
                if ((input.type !== 'checkbox' && input.type !== 'radio') || input.checked)
                    params.set(input.name.split('$').pop(), input.value);
            };
            root.querySelectorAll('.mspctable-filters input[name], .mspctable-filters select[name]').forEach(setFilter);
            if (data.mspctableFilters) document.querySelectorAll('#' + data.mspctableFilters + ' [name]').forEach(setFilter);
            if (stateField)
                stateField.value = JSON.stringify({ page: self.page(), sortColumn: self.sortColumn(), sortWay: self.sortWay(), query: self.query() });
            url.search = params.toString();
            fetch(url.toString(), { credentials: 'same-origin', headers: { Accept: 'application/json' } })
                .then(function (response) {
                    if (!response.ok) throw new Error(response.status + ' ' + response.statusText);
                    return response.json();
                })
                .then(function (model) {
                    model = model || {};
                    (model.ColumnConfigurations || []).forEach(function (configuration) {
                        var column = self.getColumn(configuration.ColumnName);
                        if (column.propertyName) column.visible(configuration.Visible);
                    });
                    self.total(model.Paging ? model.Paging.TotalItems : (model.Rows || []).length);
                    if (model.Paging) self.pageSize(model.Paging.PageSize);
                    self.message(model.MessageBox ? { css: ['success', 'warning', 'danger'][model.MessageBox.Type], title: model.MessageBox.Title, description: model.MessageBox.Description } : null);
                    self.rows(model.Rows || []);
                })
                .catch(function (error) {
                    self.rows([]);
                    self.message({ css: 'danger', title: error.message, description: '' });
                });
        };

        // The actions that call an API address (CynedexDataTable.ConfigureActions) send the checked rows' values.
        root.querySelectorAll('[data-mspctable-apiurl]').forEach(function (action) {
            action.addEventListener('click', function (event) {
                event.preventDefault();
                var url = new URL(action.getAttribute('data-mspctable-apiurl'), window.location.href);
                root.querySelectorAll('tbody input[type=checkbox]:checked').forEach(function (box) { url.searchParams.append('SelectedIds', box.value); });
                fetch(url.toString(), { method: action.getAttribute('data-mspctable-apimethod').toUpperCase(), credentials: 'same-origin' })
                    .then(function () { if (action.hasAttribute('data-mspctable-reloadtable')) self.load(); });
            });
        });
        root.addEventListener('change', function (event) {
            if (event.target.closest('.mspctable-filters')) self.goTo(1);
        });
        var filtersBlock = data.mspctableFilters && document.getElementById(data.mspctableFilters);
        if (filtersBlock) filtersBlock.addEventListener('change', function () { self.goTo(1); });

        // Column titles: each visible column's header cell shows its display name where its markup gives no content.
        root.querySelectorAll('thead th').forEach(function (cell, index) {
            if (visibleColumns[index] && !cell.textContent.trim()) cell.appendChild(document.createTextNode(visibleColumns[index].displayName || ''));
        });

        // A page's script loads the table again from another address (a row's link showing its details).
        root.reload = function (apiUrl) {
            data.mspctableApiurl = apiUrl;
            self.goTo(1);
        };

        ko.applyBindings(self, root);
        self.load();
        if (data.mspctableAutoreload) window.setInterval(self.load, parseInt(data.mspctableAutoreload, 10) * 1000);
    }

    function start() {
        if (!document.getElementById('cynedex-data-table-item')) {
            var template = document.createElement('script');
            template.type = 'text/html';
            template.id = 'cynedex-data-table-item';
            template.text = itemTemplate;
            document.body.appendChild(template);
        }
        document.querySelectorAll('[data-mspctable]').forEach(function (root) { new DataTable(root); });
    }

    if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', start);
    else start();
})();
