<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTasks.TasksTaskDetailsV2" %>
<div id="task-details" data-log-url="<%# GetTaskLogUrl %>" data-old-log-url="<%# GetTaskOldLogUrl %>" data-stop-url="<%# StopTaskUrl %>" data-max-log-items="<%# MaxLogItems %>">
    <h3><%# TaskTitle %></h3>
    <p>Started: <%# TaskStartTime %></p>
    <p>Duration: <%# TaskDuration %></p>
    <div id="task-log"></div>
    <a href="<%# BackUrl %>">Back</a>
</div>
