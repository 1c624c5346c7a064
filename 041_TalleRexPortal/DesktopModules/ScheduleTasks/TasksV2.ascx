<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTasks.TasksV2" %>
<div id="tasks" data-tasks-url="<%# GetTasksUrl %>" data-stop-url="<%# StopTaskUrl %>" data-details-url="<%# TaskDetailsUrl %>"></div>
