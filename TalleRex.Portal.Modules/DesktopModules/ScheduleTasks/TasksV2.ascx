<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTasks.TasksV2" %>
<div id="tasks" data-tasks-url="<%# GetTasksUrl %>" data-stop-url="<%# StopTaskUrl %>" data-details-url="<%# TaskDetailsUrl %>"></div>
<script>
    // The user's running tasks (api/Tasks/GetTasks): each links to its details and has a button that stops it.
    (function () {
        var box = document.getElementById('tasks');
        function cell(row, text) { row.insertCell().textContent = text; }
        fetch(box.getAttribute('data-tasks-url'), { credentials: 'same-origin' }).then(function (r) { return r.json(); }).then(function (data) {
            if (data.error) { box.textContent = data.error; return; }
            var table = document.createElement('table');
            table.className = 'table';
            data.tasks.forEach(function (task) {
                var row = table.insertRow(), link = document.createElement('a'), stop = document.createElement('button');
                link.href = box.getAttribute('data-details-url') + encodeURIComponent(task.taskId);
                link.textContent = task.taskName;
                row.insertCell().appendChild(link);
                cell(row, task.itemName); cell(row, task.startDate); cell(row, task.elapsedTime);
                stop.type = 'button';
                stop.textContent = 'Stop';
                stop.onclick = function () {
                    fetch(box.getAttribute('data-stop-url') + encodeURIComponent(task.taskId), { method: 'POST', credentials: 'same-origin' })
                        .then(function () { row.remove(); });
                };
                row.insertCell().appendChild(stop);
            });
            box.appendChild(table);
        });
    })();
</script>
