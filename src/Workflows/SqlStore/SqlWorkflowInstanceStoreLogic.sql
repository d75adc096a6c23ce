-- Workflow instance store: procedures over the tables of SqlWorkflowInstanceStoreSchema.sql.
CREATE OR ALTER PROCEDURE [WorkflowInstanceStore].[CreateLockOwner]
    @lockOwnerId uniqueidentifier, @machineName nvarchar(128), @lockTimeoutSeconds int
AS
    INSERT INTO [WorkflowInstanceStore].[LockOwners] ([Id], [MachineName], [LockExpiration])
    VALUES (@lockOwnerId, @machineName, DATEADD(second, @lockTimeoutSeconds, SYSUTCDATETIME()));
GO
CREATE OR ALTER PROCEDURE [WorkflowInstanceStore].[DeleteLockOwner]
    @lockOwnerId uniqueidentifier
AS
    UPDATE [WorkflowInstanceStore].[Instances] SET [LockOwnerId] = NULL WHERE [LockOwnerId] = @lockOwnerId;
    DELETE FROM [WorkflowInstanceStore].[LockOwners] WHERE [Id] = @lockOwnerId;
GO
CREATE OR ALTER PROCEDURE [WorkflowInstanceStore].[SaveInstance]
    @instanceId uniqueidentifier, @lockOwnerId uniqueidentifier, @executionStatus nvarchar(32),
    @isSuspended bit, @suspensionReason nvarchar(max), @pendingTimer datetime2, @instanceData varbinary(max),
    @unlockInstance bit
AS
    IF EXISTS (SELECT 1 FROM [WorkflowInstanceStore].[Instances] WHERE [InstanceId] = @instanceId)
        UPDATE [WorkflowInstanceStore].[Instances]
        SET [Version] = [Version] + 1,
            [ExecutionStatus] = @executionStatus,
            [IsSuspended] = @isSuspended,
            [SuspensionReason] = @suspensionReason,
            [PendingTimer] = @pendingTimer,
            [InstanceData] = @instanceData,
            [LockOwnerId] = CASE WHEN @unlockInstance = 1 THEN NULL ELSE @lockOwnerId END,
            [LastUpdated] = SYSUTCDATETIME()
        WHERE [InstanceId] = @instanceId AND ([LockOwnerId] IS NULL OR [LockOwnerId] = @lockOwnerId);
    ELSE
        INSERT INTO [WorkflowInstanceStore].[Instances]
            ([InstanceId], [LockOwnerId], [ExecutionStatus], [IsSuspended], [SuspensionReason], [PendingTimer], [InstanceData])
        VALUES (@instanceId, CASE WHEN @unlockInstance = 1 THEN NULL ELSE @lockOwnerId END, @executionStatus,
            @isSuspended, @suspensionReason, @pendingTimer, @instanceData);
GO
CREATE OR ALTER PROCEDURE [WorkflowInstanceStore].[LoadInstance]
    @instanceId uniqueidentifier, @lockOwnerId uniqueidentifier
AS
    UPDATE [WorkflowInstanceStore].[Instances] SET [LockOwnerId] = @lockOwnerId
    WHERE [InstanceId] = @instanceId AND ([LockOwnerId] IS NULL OR [LockOwnerId] = @lockOwnerId);
    SELECT [InstanceId], [Version], [ExecutionStatus], [IsSuspended], [PendingTimer], [InstanceData]
    FROM [WorkflowInstanceStore].[Instances]
    WHERE [InstanceId] = @instanceId AND [LockOwnerId] = @lockOwnerId;
GO
CREATE OR ALTER PROCEDURE [WorkflowInstanceStore].[GetRunnableInstances]
AS
    SELECT [InstanceId] FROM [WorkflowInstanceStore].[Instances]
    WHERE [LockOwnerId] IS NULL AND [IsSuspended] = 0 AND [ExecutionStatus] = N'Executing'
        AND ([PendingTimer] IS NULL OR [PendingTimer] <= SYSUTCDATETIME());
GO
CREATE OR ALTER PROCEDURE [WorkflowInstanceStore].[DeleteInstance]
    @instanceId uniqueidentifier
AS
    DELETE FROM [WorkflowInstanceStore].[Instances] WHERE [InstanceId] = @instanceId;
GO
