-- Workflow tracking: one table for each kind of record that the tracking commands print. Safe to
-- run again.
IF SCHEMA_ID(N'WorkflowTracking') IS NULL
    EXEC(N'CREATE SCHEMA [WorkflowTracking]');
GO
IF OBJECT_ID(N'[WorkflowTracking].[WorkflowInstanceMessages]', N'U') IS NULL
CREATE TABLE [WorkflowTracking].[WorkflowInstanceMessages] (
    [Id] bigint IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    [InstanceId] uniqueidentifier NOT NULL,
    [Timestamp] datetime2 NOT NULL,
    [Category] nvarchar(128) NULL,
    [EventName] nvarchar(256) NULL,
    [Source] nvarchar(256) NULL,
    [SourceId] nvarchar(256) NULL,
    [Message] nvarchar(max) NULL,
    [Details] nvarchar(max) NULL
);
GO
IF OBJECT_ID(N'[WorkflowTracking].[WorkflowInstanceEvents]', N'U') IS NULL
CREATE TABLE [WorkflowTracking].[WorkflowInstanceEvents] (
    [Id] bigint IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    [InstanceId] uniqueidentifier NOT NULL,
    [TimeCreated] datetime2 NOT NULL,
    [State] nvarchar(128) NOT NULL,
    [Reason] nvarchar(max) NULL,
    [ExceptionDetails] nvarchar(max) NULL
);
GO
IF OBJECT_ID(N'[WorkflowTracking].[ActivityInstanceEvents]', N'U') IS NULL
CREATE TABLE [WorkflowTracking].[ActivityInstanceEvents] (
    [RecordNumber] bigint NOT NULL,
    [InstanceId] uniqueidentifier NOT NULL,
    [TimeCreated] datetime2 NOT NULL,
    [ActivityName] nvarchar(256) NULL,
    [ActivityId] nvarchar(256) NULL,
    [ActivityInstanceId] nvarchar(256) NULL,
    [ActivityType] nvarchar(1024) NULL,
    [ActivityRecordType] nvarchar(128) NULL,
    [State] nvarchar(128) NULL,
    [SerializedArguments] nvarchar(max) NULL,
    [SerializedVariables] nvarchar(max) NULL,
    PRIMARY KEY ([InstanceId], [RecordNumber])
);
GO
IF OBJECT_ID(N'[WorkflowTracking].[BookmarkResumptionEvents]', N'U') IS NULL
CREATE TABLE [WorkflowTracking].[BookmarkResumptionEvents] (
    [RecordNumber] bigint NOT NULL,
    [InstanceId] uniqueidentifier NOT NULL,
    [TimeCreated] datetime2 NOT NULL,
    [BookmarkName] nvarchar(1024) NULL,
    [BookmarkScope] uniqueidentifier NULL,
    [OwnerActivityName] nvarchar(256) NULL,
    [OwnerActivityId] nvarchar(256) NULL,
    [OwnerActivityInstanceId] nvarchar(256) NULL,
    [OwnerActivityType] nvarchar(1024) NULL,
    PRIMARY KEY ([InstanceId], [RecordNumber])
);
GO
IF OBJECT_ID(N'[WorkflowTracking].[CustomTrackingEvents]', N'U') IS NULL
CREATE TABLE [WorkflowTracking].[CustomTrackingEvents] (
    [RecordNumber] bigint NOT NULL,
    [InstanceId] uniqueidentifier NOT NULL,
    [TimeCreated] datetime2 NOT NULL,
    [CustomRecordName] nvarchar(1024) NULL,
    [ActivityName] nvarchar(256) NULL,
    [ActivityId] nvarchar(256) NULL,
    [ActivityInstanceId] nvarchar(256) NULL,
    [ActivityType] nvarchar(1024) NULL,
    [SerializedData] nvarchar(max) NULL,
    PRIMARY KEY ([InstanceId], [RecordNumber])
);
GO
IF OBJECT_ID(N'[WorkflowTracking].[ExtendedActivityEvents]', N'U') IS NULL
CREATE TABLE [WorkflowTracking].[ExtendedActivityEvents] (
    [RecordNumber] bigint NOT NULL,
    [InstanceId] uniqueidentifier NOT NULL,
    [TimeCreated] datetime2 NOT NULL,
    [ActivityName] nvarchar(256) NULL,
    [ActivityId] nvarchar(256) NULL,
    [ActivityInstanceId] nvarchar(256) NULL,
    [ActivityType] nvarchar(1024) NULL,
    [ChildActivityName] nvarchar(256) NULL,
    [ChildActivityId] nvarchar(256) NULL,
    [ChildActivityInstanceId] nvarchar(256) NULL,
    [ChildActivityType] nvarchar(1024) NULL,
    [FaultDetails] nvarchar(max) NULL,
    [FaultHandlerActivityName] nvarchar(256) NULL,
    [FaultHandlerActivityId] nvarchar(256) NULL,
    [FaultHandlerActivityInstanceId] nvarchar(256) NULL,
    [FaultHandlerActivityType] nvarchar(1024) NULL,
    PRIMARY KEY ([InstanceId], [RecordNumber])
);
GO
