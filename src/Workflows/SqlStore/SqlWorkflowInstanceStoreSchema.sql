-- Workflow instance store: schema and tables. Safe to run again.
IF SCHEMA_ID(N'WorkflowInstanceStore') IS NULL
    EXEC(N'CREATE SCHEMA [WorkflowInstanceStore]');
GO
IF OBJECT_ID(N'[WorkflowInstanceStore].[LockOwners]', N'U') IS NULL
CREATE TABLE [WorkflowInstanceStore].[LockOwners] (
    [Id] uniqueidentifier NOT NULL PRIMARY KEY,
    [MachineName] nvarchar(128) NOT NULL,
    [LockExpiration] datetime2 NOT NULL
);
GO
IF OBJECT_ID(N'[WorkflowInstanceStore].[Instances]', N'U') IS NULL
CREATE TABLE [WorkflowInstanceStore].[Instances] (
    [InstanceId] uniqueidentifier NOT NULL PRIMARY KEY,
    [Version] bigint NOT NULL DEFAULT 1,
    [LockOwnerId] uniqueidentifier NULL REFERENCES [WorkflowInstanceStore].[LockOwners] ([Id]),
    [ExecutionStatus] nvarchar(32) NOT NULL,
    [IsSuspended] bit NOT NULL DEFAULT 0,
    [SuspensionReason] nvarchar(max) NULL,
    [PendingTimer] datetime2 NULL,
    [InstanceData] varbinary(max) NULL,
    [CreationTime] datetime2 NOT NULL DEFAULT SYSUTCDATETIME(),
    [LastUpdated] datetime2 NOT NULL DEFAULT SYSUTCDATETIME()
);
GO
IF OBJECT_ID(N'[WorkflowInstanceStore].[Keys]', N'U') IS NULL
CREATE TABLE [WorkflowInstanceStore].[Keys] (
    [KeyId] uniqueidentifier NOT NULL PRIMARY KEY,
    [InstanceId] uniqueidentifier NOT NULL REFERENCES [WorkflowInstanceStore].[Instances] ([InstanceId]) ON DELETE CASCADE,
    [IsAssociated] bit NOT NULL DEFAULT 1
);
GO
