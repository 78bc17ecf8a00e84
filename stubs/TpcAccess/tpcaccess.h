/*
 * Stand-in for the recorder maker's native TpcAccess library (TpcAccess.dll / libTpcAccess.so) and the
 * TransPC recorders it reaches over the network. Types shared by tpcaccess.c (the library, loaded by
 * Solrilor.TpcAccess.NativeMethods) and responder.c (the recorders' answer to the UDP device search).
 * The struct layouts match the structs of Solrilor.TpcAccess.Structs (natural alignment, bool as int).
 */
#ifndef TPCACCESS_H
#define TPCACCESS_H

#include <stdint.h>
#include <stdio.h>

#define TPC_MAX_BOARDS 16
#define TPC_MAX_INPUTS 8

/* ErrorCode */
enum {
    E_NOERROR = 0, E_TRUNCATED = 1, E_INVALID_OPERATION = 2, E_UNSUPPORTED_PARAMETER = 3,
    E_ILLEGAL_REQUEST_TYPE = 4, E_DID_NOT_RUN = 5, E_FILE_NOT_FOUND = 6, E_COMMUNICATIONS = 7,
    E_TIMEOUT = 8, E_INVALID_TCH_FORMAT = 9, E_NOERROR_IN_CALIBRATION = 10, E_NOERROR_IN_INIT = 11,
    E_VERSION_CONFLICT = 12, E_INIT_FAILED = 13, E_DEFECTIVE = 14, E_TEMPERATURE = 15,
    E_START_MEASUREMENT = 16, E_REMOTE_NOT_AVAILABLE = 17, E_COM_HARDWARE = 18,
    E_SYS_COMPATIBILITY = 19, E_NOT_INITIALIZED = 20, E_AUTOSEQ_ACTIVE = 21, E_DS_MEAS_CHANGED = 22
};

typedef struct { int year, month, day, hour, minute, second, milliSecond; } TPC_DateTime;

typedef struct {
    uint64_t deviceId;
    int serverSoftwareVersion, simulatedHardware, installedBoards;
    char deviceName[48];
    char deviceDescription[64];
    int64_t deviceMACAddress;
    int useLocalTime, autoStartMeasurement, autoStartAutoSequence;
    int serverPort1, serverPort2, targetPort;
    int twoinOneEnabled;
    char twoInOnepassword[32];
    char dataFileName[64];
    int numberOfBackupFiles, hdFlushInterval, writeTroughCache, modelType, syncLinkDetected;
} TPC_DeviceInfo;

typedef struct {
    int boardClass, hardwareVersion, serialNr, driverVersion, firmwareVersion, numberOfInputs, maxMemory;
    double maxSpeed;
    int operationModeOptions, averageOptions, triggerOptions;
    TPC_DateTime lastFactoryCalibration, lastUserCalibration;
} TPC_BoardInfo;

typedef struct {
    int inputClass, hardwareVersion, maxAdcSpeed, adcResolution, maxMarkerMask;
    int offsetOptions, filterOptions, diffOptions, inputCouplingOptions;
    double inputRanges[16];
} TPC_InputInfo;

typedef struct { int overloadLive, overloadMeas; } TPC_InputStatus;

typedef struct {
    int recordingState, triggerState, blockCounter;
    int64_t dataCounter;
    int dataLostCounter, blockLostCounter;
    TPC_InputStatus inputs[TPC_MAX_INPUTS];
} TPC_BoardStatus;

typedef struct { int CPUTemp; int BoardTemp[TPC_MAX_BOARDS]; int Res1Temp, Res2Temp; } TPC_TempStatus;

typedef struct {
    int deviceError, measurementNumber;
    TPC_DateTime measurementStartTime;
    int startInProgress;
    TPC_BoardStatus boards[TPC_MAX_BOARDS];
    int settingsChangesCounter;
    int clusterNrs[TPC_MAX_BOARDS];
    int operationModes[TPC_MAX_BOARDS];
    int autosequenceState, extStartState;
    TPC_TempStatus tempStatus;
} TPC_DeviceStatus;

typedef struct {
    int growing, timeBaseSource;
    double sampleRate;
    int externalClockDivisor;
    TPC_DateTime startTime;
    int64_t triggerTime, triggerSample, blockLength, stopTriggerSample;
    int singleChannel, boardAddress, inputNumber;
} TPC_TMetaData;

typedef struct {
    int inputActive, analogMask, markerMask, numberOfMarkerBits, resolutionInBits, bytesPerSample;
    double binToVoltFactor, binToVoltConstant, binToPhysicalFactor, binToPhysicalConstant;
    double voltToPhysicalFactor, voltToPhysicalConstant;
} TPC_YMetaData;

typedef struct { int BoardAddress, InputNumber; } TPC_AssociatedChannel;

/* A simulated recorder is known by its TCP port on 127.0.0.1; name, description and MAC follow from it,
 * the same in the library and in the search responder. */
static inline void sim_identity(int port, char *name, size_t nameSize, char *desc, size_t descSize, uint64_t *mac)
{
    snprintf(name, nameSize, "TPC-SIM-%d", port);
    snprintf(desc, descSize, "Simulated TransPC recorder at 127.0.0.1:%d", port);
    *mac = 0x02A0C5000000ULL + (uint64_t)port;
}

#endif
