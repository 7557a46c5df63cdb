-- Data.mdb: the readings of units 1-4 (tables Machine0-Machine3) and the scheduled actions.
CREATE TABLE Machine0 ([date] DATETIME, InputVoltage REAL, OutputVoltage REAL, Load REAL, Frequency REAL, BatteryCapacious REAL, Temperature REAL);
CREATE TABLE Machine1 ([date] DATETIME, InputVoltage REAL, OutputVoltage REAL, Load REAL, Frequency REAL, BatteryCapacious REAL, Temperature REAL);
CREATE TABLE Machine2 ([date] DATETIME, InputVoltage REAL, OutputVoltage REAL, Load REAL, Frequency REAL, BatteryCapacious REAL, Temperature REAL);
CREATE TABLE Machine3 ([date] DATETIME, InputVoltage REAL, OutputVoltage REAL, Load REAL, Frequency REAL, BatteryCapacious REAL, Temperature REAL);
-- Frequency: Once, Daily, Weekly or Monthly. ScheduleTime is HH:mm. TargetCapacity ends a type-3 test.
CREATE TABLE Schedule (ID INTEGER PRIMARY KEY, MachineName TEXT, Frequency TEXT, ScheduleType TEXT, ScheduleDate TEXT, Weekday TEXT, ScheduleTime TEXT, TargetCapacity TEXT, Command TEXT);
