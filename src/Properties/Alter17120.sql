-- Alter 18.0.1.1: DordadexAvnApp - zu bestätigende App-Geräte (stamm..AppTokenDeviceToConfirm)
IF OBJECT_ID('AppTokenDeviceToConfirm') IS NULL
    CREATE TABLE AppTokenDeviceToConfirm (
        Token       char(36)    NOT NULL,
        ApoIK       int         NOT NULL,
        Aponame     varchar(40) NOT NULL,
        DeviceId    char(36)    NOT NULL,
        DeviceName  varchar(40) NOT NULL,
        Workstation varchar(32) NOT NULL,
        Username    varchar(32) NOT NULL,
        CreateDate  datetime    NOT NULL
    )
GO
