/* The mail-template editor's statements (SkinControls/CynedexCKEditor.ascx; served as the portal assembly's web
   resource TalleRex.Portal.Scripts.MscpCKEditorStatements.js). Each element marked data-statements holds the control's
   Json (the statements of its template model: name, title, items) and names its editor's text area in data-editor.
   The statements are listed as the model nests them; a click on one inserts its #Path# (the template's placeholder)
   into that editor. Inside a collection the path starts at its foreach variable, where the statement names one. */
(function () {
    function list(statements, path, editorName) {
        var ul = document.createElement('ul');
        statements.forEach(function (statement) {
            var name = (path ? path + '.' : '') + statement.PropertyName;
            var li = document.createElement('li');
            var a = document.createElement('a');
            a.href = '#';
            a.textContent = statement.DisplayName;
            a.title = '#' + name + '#';
            a.onclick = function () {
                var editor = window.CKEDITOR && CKEDITOR.instances[editorName];
                if (editor) editor.insertText('#' + name + '#');
                return false;
            };
            li.appendChild(a);
            if (statement.Items && statement.Items.length) {
                var loop = (statement.Logics || []).filter(function (logic) { return logic.Variable; })[0];
                li.appendChild(list(statement.Items, loop ? loop.Variable : name, editorName));
            }
            ul.appendChild(li);
        });
        return ul;
    }

    document.addEventListener('DOMContentLoaded', function () {
        Array.prototype.forEach.call(document.querySelectorAll('[data-statements]'), function (holder) {
            var statements = JSON.parse(holder.getAttribute('data-statements'));
            if (statements && statements.length)
                holder.appendChild(list(statements, '', holder.getAttribute('data-editor')));
        });
    });
})();
