-- Creates the SQLite tables of BackEndManagementModel.edmx (storage part: BackEndManagementModel.ssdl)
CREATE TABLE [FlowAssembly] (
    [FlowAssemblyId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [FlowAssemblyName] nvarchar,
    [FlowAssemblyBinary] nvarchar,
    [LastUpdateDate] datetime NOT NULL
);
CREATE TABLE [FlowAssemblyMapping] (
    [FlowAssemblyMappingId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [FlowId] int NOT NULL,
    [FlowAssemblyId] int NOT NULL,
    CONSTRAINT [FK_FlowAssemblyMapping_FlowAssembly] FOREIGN KEY ([FlowAssemblyId]) REFERENCES [FlowAssembly] ([FlowAssemblyId]),
    CONSTRAINT [FK_FlowAssemblyMapping_Flow] FOREIGN KEY ([FlowId]) REFERENCES [Flow] ([FlowId])
);
CREATE TABLE [Flow] (
    [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [FlowName] nvarchar,
    [VersionId] int NOT NULL,
    [FlowXaml] nvarchar,
    [CreatedDate] datetime NOT NULL,
    [FlowImage] nvarchar,
    CONSTRAINT [FK_Flow_Version] FOREIGN KEY ([VersionId]) REFERENCES [Version] ([VersionId])
);
CREATE TABLE [FlowVariable] (
    [VariableID] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [FlowID] int,
    [VariableName] nvarchar,
    [VariableType] nvarchar,
    [VariableDefaultValue] nvarchar,
    CONSTRAINT [FK_FlowVariable_Flow] FOREIGN KEY ([FlowID]) REFERENCES [Flow] ([FlowId])
);
CREATE TABLE [Project] (
    [ProjectId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [ProjectName] nvarchar
);
CREATE TABLE [Version] (
    [VersionId] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [VersionName] nvarchar,
    [ProjectId] int NOT NULL,
    CONSTRAINT [FK_Version_Project] FOREIGN KEY ([ProjectId]) REFERENCES [Project] ([ProjectId])
);
