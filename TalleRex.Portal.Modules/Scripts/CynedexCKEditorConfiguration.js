/* The mail-template editor's settings (SkinControls/CynedexCKEditor.ascx; served as the portal assembly's web
   resource TalleRex.Portal.Scripts.CynedexCKEditorConfiguration.js), beside plugin/ckeditor/config.js (toolbar,
   language). The text comes back as written: no content filter, so the templates' style blocks, <ad:...> statement
   tags and attributes stay. An editor whose control holds statements (data-statements, the control's Json) edits a
   mail template, a whole HTML letter with its head, and so the full page; the others edit a fragment. */
(function () {
    if (!window.CKEDITOR) return;
    CKEDITOR.config.allowedContent = true;
    CKEDITOR.on('instanceCreated', function (e) {
        var editor = e.editor;
        editor.on('configLoaded', function () {
            var holder = document.querySelector('[data-statements][data-editor="' + editor.name + '"]');
            if (holder && JSON.parse(holder.getAttribute('data-statements')))
                editor.config.fullPage = true;
        });
    });
})();
