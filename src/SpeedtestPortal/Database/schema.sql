-- SpeedtestPortal schema for Microsoft SQL Server: the tables and procedures DatabaseService uses.
-- Run once against an empty database (sqlcmd -i schema.sql); GO separates the batches.

CREATE TABLE dbo.SpeedTestResults
(
    Id bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_SpeedTestResults PRIMARY KEY,
    ResultId uniqueidentifier NOT NULL CONSTRAINT UQ_SpeedTestResults_ResultId UNIQUE,
    TestToken nvarchar(128) NOT NULL,
    -- A repeated key raises error 2627, which DatabaseService reports as a duplicate result.
    IdempotencyKey nvarchar(128) NOT NULL CONSTRAINT UQ_SpeedTestResults_IdempotencyKey UNIQUE,
    ClientIp varchar(45) NOT NULL,
    ClientIpv6 varchar(45) NULL,
    Isp nvarchar(200) NULL,
    Asn nvarchar(50) NULL,
    City nvarchar(100) NULL,
    Country nvarchar(100) NULL,
    ConnectionType nvarchar(50) NULL,
    UserAgent nvarchar(1000) NULL,
    ServerId int NULL,
    ServerName nvarchar(200) NULL,
    SponsorName nvarchar(200) NULL,
    SponsorUrl nvarchar(500) NULL,
    TestMode nvarchar(20) NOT NULL,
    ConnectionCount int NULL,
    PingMinMs decimal(12,3) NULL,
    PingMedianMs decimal(12,3) NULL,
    PingMaxMs decimal(12,3) NULL,
    JitterMs decimal(12,3) NULL,
    PacketLossPercent decimal(12,3) NULL,
    DownloadSpeedMbps decimal(12,3) NULL,
    DownloadSpeedMegabytesPerSecond decimal(12,3) NULL,
    UploadSpeedMbps decimal(12,3) NULL,
    UploadSpeedMegabytesPerSecond decimal(12,3) NULL,
    LoadedLatencyMs decimal(12,3) NULL,
    UploadLatencyMs decimal(12,3) NULL,
    TestStartedAt datetime2 NOT NULL,
    TestCompletedAt datetime2 NOT NULL,
    DurationMs int NULL,
    CreatedAt datetime2 NOT NULL CONSTRAINT DF_SpeedTestResults_CreatedAt DEFAULT SYSUTCDATETIME()
);
CREATE INDEX IX_SpeedTestResults_CreatedAt ON dbo.SpeedTestResults (CreatedAt);
CREATE INDEX IX_SpeedTestResults_ServerId ON dbo.SpeedTestResults (ServerId);

CREATE TABLE dbo.SpeedSamples
(
    Id bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_SpeedSamples PRIMARY KEY,
    ResultId uniqueidentifier NOT NULL CONSTRAINT FK_SpeedSamples_SpeedTestResults REFERENCES dbo.SpeedTestResults (ResultId),
    Phase varchar(20) NOT NULL,
    TimestampMs int NOT NULL,
    SpeedMbps decimal(12,3) NOT NULL
);
CREATE INDEX IX_SpeedSamples_ResultId ON dbo.SpeedSamples (ResultId, TimestampMs);

CREATE TABLE dbo.ServerNodes
(
    Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_ServerNodes PRIMARY KEY,
    Name nvarchar(200) NOT NULL,
    City nvarchar(100) NOT NULL,
    Country nvarchar(100) NOT NULL,
    Url nvarchar(500) NOT NULL,
    Latitude decimal(10,6) NULL,
    Longitude decimal(10,6) NULL,
    IsActive bit NOT NULL CONSTRAINT DF_ServerNodes_IsActive DEFAULT 1,
    IsDeleted bit NOT NULL CONSTRAINT DF_ServerNodes_IsDeleted DEFAULT 0,
    SortOrder int NOT NULL CONSTRAINT DF_ServerNodes_SortOrder DEFAULT 0,
    SponsorName nvarchar(200) NULL,
    SponsorUrl nvarchar(500) NULL,
    CreatedAt datetime2 NOT NULL CONSTRAINT DF_ServerNodes_CreatedAt DEFAULT SYSUTCDATETIME()
);

CREATE TABLE dbo.NodeRegistrations
(
    Id int IDENTITY(1,1) NOT NULL CONSTRAINT PK_NodeRegistrations PRIMARY KEY,
    SponsorName nvarchar(200) NOT NULL,
    -- Stored as '' when the applicant gives none: GetRegistrationsAsync reads it with GetString.
    SponsorUrl nvarchar(500) NOT NULL CONSTRAINT DF_NodeRegistrations_SponsorUrl DEFAULT N'',
    Contact nvarchar(254) NOT NULL,
    Name nvarchar(200) NOT NULL,
    City nvarchar(100) NOT NULL,
    Country nvarchar(100) NOT NULL,
    Latitude decimal(10,6) NOT NULL,
    Longitude decimal(10,6) NOT NULL,
    Endpoint nvarchar(500) NOT NULL,
    Status varchar(20) NOT NULL CONSTRAINT DF_NodeRegistrations_Status DEFAULT 'Pending'
        CONSTRAINT CK_NodeRegistrations_Status CHECK (Status IN ('Pending', 'Approved', 'Rejected')),
    Verified bit NOT NULL CONSTRAINT DF_NodeRegistrations_Verified DEFAULT 0,
    CreatedAt datetime2 NOT NULL CONSTRAINT DF_NodeRegistrations_CreatedAt DEFAULT SYSUTCDATETIME(),
    ReviewedAt datetime2 NULL,
    NodeId int NULL CONSTRAINT FK_NodeRegistrations_ServerNodes REFERENCES dbo.ServerNodes (Id)
);
CREATE INDEX IX_NodeRegistrations_Endpoint ON dbo.NodeRegistrations (Endpoint);
CREATE INDEX IX_NodeRegistrations_NodeId ON dbo.NodeRegistrations (NodeId);

CREATE TABLE dbo.CyriVikHostSettings
(
    Id int NOT NULL CONSTRAINT PK_CyriVikHostSettings PRIMARY KEY CONSTRAINT CK_CyriVikHostSettings_Id CHECK (Id = 1),
    AutoApprove bit NOT NULL CONSTRAINT DF_CyriVikHostSettings_AutoApprove DEFAULT 0
);
INSERT INTO dbo.CyriVikHostSettings (Id, AutoApprove) VALUES (1, 0);

-- One row per address: its window opens with the first request counted and lasts one hour.
CREATE TABLE dbo.SpeedtestRateLimits
(
    ClientIp varchar(45) NOT NULL CONSTRAINT PK_SpeedtestRateLimits PRIMARY KEY,
    WindowStart datetime2 NOT NULL,
    RequestCount int NOT NULL
);

CREATE TABLE dbo.AuditLog
(
    Id bigint IDENTITY(1,1) NOT NULL CONSTRAINT PK_AuditLog PRIMARY KEY,
    EventType nvarchar(100) NOT NULL,
    ClientIp varchar(45) NOT NULL,
    Details nvarchar(max) NULL,
    CreatedAt datetime2 NOT NULL CONSTRAINT DF_AuditLog_CreatedAt DEFAULT SYSUTCDATETIME()
);
GO

-- @Id 0 adds a node; any other @Id updates that node unless it is deleted. Selects the node's id,
-- or no row when @Id names no (undeleted) node.
CREATE PROCEDURE dbo.SaveSpeedtestNode
    @Id int, @Name nvarchar(200), @City nvarchar(100), @Country nvarchar(100), @Url nvarchar(500),
    @IsActive bit, @SortOrder int, @Latitude decimal(10,6), @Longitude decimal(10,6),
    @SponsorName nvarchar(200), @SponsorUrl nvarchar(500)
AS
BEGIN
    SET NOCOUNT ON;
    IF @Id = 0
        INSERT INTO dbo.ServerNodes (Name, City, Country, Url, Latitude, Longitude, IsActive, SortOrder, SponsorName, SponsorUrl)
        OUTPUT inserted.Id
        VALUES (@Name, @City, @Country, @Url, @Latitude, @Longitude, @IsActive, @SortOrder, @SponsorName, @SponsorUrl);
    ELSE
        UPDATE dbo.ServerNodes
        SET Name = @Name, City = @City, Country = @Country, Url = @Url, Latitude = @Latitude, Longitude = @Longitude,
            IsActive = @IsActive, SortOrder = @SortOrder, SponsorName = @SponsorName, SponsorUrl = @SponsorUrl
        OUTPUT inserted.Id
        WHERE Id = @Id AND IsDeleted = 0;
END
GO

-- Selects 1 when an undeleted node with @Id was changed, else 0.
CREATE PROCEDURE dbo.SetSpeedtestNodeState @Id int, @IsActive bit, @Delete bit
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.ServerNodes
    SET IsActive = @IsActive, IsDeleted = CASE WHEN @Delete = 1 THEN 1 ELSE IsDeleted END
    WHERE Id = @Id AND IsDeleted = 0;
    SELECT CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END AS Changed;
END
GO

-- Selects one row (Id, Status). Id 0 means the endpoint is already pending, approved or an
-- undeleted node's Url. With auto-approval on, a verified endpoint becomes an active node at once.
CREATE PROCEDURE dbo.SubmitNodeRegistration
    @Contact nvarchar(254), @Name nvarchar(200), @City nvarchar(100), @Country nvarchar(100), @Endpoint nvarchar(500),
    @Latitude decimal(10,6), @Longitude decimal(10,6), @SponsorName nvarchar(200), @SponsorUrl nvarchar(500), @Verified bit
AS
BEGIN
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    DECLARE @Id int, @NodeId int, @Status varchar(20) = 'Pending';
    BEGIN TRANSACTION;
    -- The range locks last until the commit, so two submissions of one endpoint cannot both pass.
    IF EXISTS (SELECT 1 FROM dbo.NodeRegistrations WITH (UPDLOCK, HOLDLOCK)
               WHERE Endpoint = @Endpoint AND Status IN ('Pending', 'Approved'))
        OR EXISTS (SELECT 1 FROM dbo.ServerNodes WITH (UPDLOCK, HOLDLOCK) WHERE Url = @Endpoint AND IsDeleted = 0)
    BEGIN
        COMMIT;
        SELECT 0 AS Id, CAST('Duplicate' AS varchar(20)) AS Status;
        RETURN;
    END
    IF @Verified = 1 AND EXISTS (SELECT 1 FROM dbo.CyriVikHostSettings WHERE Id = 1 AND AutoApprove = 1)
    BEGIN
        INSERT INTO dbo.ServerNodes (Name, City, Country, Url, Latitude, Longitude, IsActive, SortOrder, SponsorName, SponsorUrl)
        VALUES (@Name, @City, @Country, @Endpoint, @Latitude, @Longitude, 1, 0, @SponsorName, @SponsorUrl);
        SET @NodeId = CAST(SCOPE_IDENTITY() AS int);
        SET @Status = 'Approved';
    END
    INSERT INTO dbo.NodeRegistrations
        (SponsorName, SponsorUrl, Contact, Name, City, Country, Latitude, Longitude, Endpoint, Status, Verified, ReviewedAt, NodeId)
    VALUES (@SponsorName, ISNULL(@SponsorUrl, N''), @Contact, @Name, @City, @Country, @Latitude, @Longitude, @Endpoint,
        @Status, @Verified, CASE WHEN @NodeId IS NULL THEN NULL ELSE SYSUTCDATETIME() END, @NodeId);
    SET @Id = CAST(SCOPE_IDENTITY() AS int);
    COMMIT;
    SELECT @Id AS Id, @Status AS Status;
END
GO

-- Approves (a new active node from the registration) or rejects a pending registration.
-- Selects 1, or 0 when no pending registration has @Id.
CREATE PROCEDURE dbo.ReviewNodeRegistration @Id int, @Approve bit
AS
BEGIN
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    DECLARE @NodeId int;
    BEGIN TRANSACTION;
    IF NOT EXISTS (SELECT 1 FROM dbo.NodeRegistrations WITH (UPDLOCK, HOLDLOCK) WHERE Id = @Id AND Status = 'Pending')
    BEGIN
        COMMIT;
        SELECT 0 AS Reviewed;
        RETURN;
    END
    IF @Approve = 1
    BEGIN
        INSERT INTO dbo.ServerNodes (Name, City, Country, Url, Latitude, Longitude, IsActive, SortOrder, SponsorName, SponsorUrl)
        SELECT Name, City, Country, Endpoint, Latitude, Longitude, 1, 0, SponsorName, NULLIF(SponsorUrl, N'')
        FROM dbo.NodeRegistrations WHERE Id = @Id;
        SET @NodeId = CAST(SCOPE_IDENTITY() AS int);
    END
    UPDATE dbo.NodeRegistrations
    SET Status = CASE WHEN @Approve = 1 THEN 'Approved' ELSE 'Rejected' END, ReviewedAt = SYSUTCDATETIME(), NodeId = @NodeId
    WHERE Id = @Id;
    COMMIT;
    SELECT 1 AS Reviewed;
END
GO

CREATE PROCEDURE dbo.SetCyriVikHostApproval @AutoApprove bit
AS
BEGIN
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    BEGIN TRANSACTION;
    UPDATE dbo.CyriVikHostSettings WITH (UPDLOCK, HOLDLOCK) SET AutoApprove = @AutoApprove WHERE Id = 1;
    IF @@ROWCOUNT = 0
        INSERT INTO dbo.CyriVikHostSettings (Id, AutoApprove) VALUES (1, @AutoApprove);
    COMMIT;
END
GO

-- Counts this request in the address's window and selects the window's count. A window opens with
-- the first request after the previous one ended and lasts one hour.
CREATE PROCEDURE dbo.TakeSpeedtestRateLimit @Ip varchar(45)
AS
BEGIN
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    DECLARE @Now datetime2 = SYSUTCDATETIME(), @Count int;
    BEGIN TRANSACTION;
    -- Both CASEs read the row as it was before this UPDATE.
    UPDATE dbo.SpeedtestRateLimits WITH (UPDLOCK, HOLDLOCK)
    SET @Count = RequestCount = CASE WHEN WindowStart > DATEADD(HOUR, -1, @Now) THEN RequestCount + 1 ELSE 1 END,
        WindowStart = CASE WHEN WindowStart > DATEADD(HOUR, -1, @Now) THEN WindowStart ELSE @Now END
    WHERE ClientIp = @Ip;
    IF @@ROWCOUNT = 0
    BEGIN
        INSERT INTO dbo.SpeedtestRateLimits (ClientIp, WindowStart, RequestCount) VALUES (@Ip, @Now, 1);
        SET @Count = 1;
    END
    COMMIT;
    SELECT @Count AS RequestCount;
END
GO

-- Deletes the windows that have ended.
CREATE PROCEDURE dbo.CleanupSpeedtestRateLimits
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM dbo.SpeedtestRateLimits WHERE WindowStart <= DATEADD(HOUR, -1, SYSUTCDATETIME());
END
GO
