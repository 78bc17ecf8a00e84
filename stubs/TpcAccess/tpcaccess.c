/*
 * Stand-in for the recorder maker's native TpcAccess library (TpcAccess.dll, here libTpcAccess.so) and
 * for the TransPC transient recorders it controls over the network. Every TPC_* function that
 * Solrilor.TpcAccess.NativeMethods imports is here. The recorders are simulated in this process: a URL
 * "127.0.0.1:<port>" (or "localhost:<port>") is one recorder with 2 boards of 4 inputs; any other host
 * cannot be reached. Parameters follow the rules of their enums and ranges, and invalid values are
 * refused with the API's error codes. A measurement runs in real time at the sample rate set: input n
 * (board * 4 + input) carries a sine of (n + 1) kHz and (n + 1) * 0.5 V, seen through the input window
 * (range, offset) with a 16 bit ADC. Blocks, pre-trigger, trigger and block counters follow the time
 * base settings; a background thread advances recordings and calls the status callbacks.
 */
#define _GNU_SOURCE
#include <math.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>
#include "tpcaccess.h"

#define API_VERSION 1002
#define SYSTEM_STEP 4096
#define MAX_SYSTEMS 16
#define MAX_DEVICES 32
#define SIM_BOARDS 2
#define SIM_INPUTS 4
#define BOARD_MEMORY (64 * 1024 * 1024)
#define MEM_PER_INPUT (BOARD_MEMORY / SIM_INPUTS)
#define MAX_SPEED 20e6
#define MAX_ASSOC 128
#define DISK_TOTAL (512ULL * 1024 * 1024 * 1024)
#define SCAN_LIMIT 4000000LL

enum { RS_IDLE = 0, RS_ARMED = 1, RS_ACTIVE = 2, RS_STOPPED = 3, RS_ABORTED = 4 };
enum { TS_NOT_ARMED = 0, TS_ARMED = 1, TS_TRIGGERED = 2 };
enum { M_SCOPE = 0x00, M_BLOCKS = 0x01, M_CONTINUOUS = 0x02, M_SINGLE = 0x04, M_ECR = 0x03, M_DUAL = 0x40 };
enum { AS_IDLE = 0, AS_LOADED = 1, AS_RECSTART = 3, AS_STOPPED = 8 };
enum { CMD_START = 0, CMD_STOP = 1, CMD_TRIGGER = 2, CMD_START_GPS = 3, CMD_ARM_EXT = 4, CMD_DISARM_EXT = 5 };

/* ---- parameters ---------------------------------------------------------------------------------- */

enum { K_NUM, K_INT, K_BOOL, K_ENUM, K_RATE, K_RANGE, K_TRIGMODE, K_RO };
enum { L_BOARD, L_INPUT };
enum {
    P_MODE = 1, P_SOURCE = 2, P_EXTDIV = 3, P_RATE = 4, P_EXTFREQ = 5, P_BLOCKLEN = 8, P_DELAY = 9,
    P_NBLOCKS = 10, P_SCOPELEN = 12, P_SCOPEDELAY = 13, P_AUTOTRIG = 14, P_SINGLESHOT = 15,
    P_CNTLIMITON = 16, P_CNTLIMIT = 17, P_ECRPRE = 21, P_ECRPOST = 22, P_ECRBLOCKS = 23, P_BURST = 44,
    P_RECLEN = 55, P_TRIGEVENTS = 56, P_SAMPLELEN = 57,
    P_INMODE = 100, P_RANGE = 102, P_OFFSET = 103, P_INVERT = 108, P_PHYSF = 109, P_PHYSC = 110,
    P_TRIGMODE = 120, P_COMP0 = 121, P_LEVELA = 124, P_LEVELB = 125, P_RESETOVL = 134
};

typedef struct { int id, level, kind; double def, min, max; const int *valid; int nvalid; } ParamDef;

static const int modes[] = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x43, 0x83, 0xC3 };
static const int zeroToTwo[] = { 0, 1, 2 };
static const int inputModes[] = { 0, 1, 2, 3 };
static const int couplings[] = { 0, 1, 2, 3, 4 };
static const int zeroToThree[] = { 0, 1, 2, 3 };
static const int trigTypes[] = { 0x00, 0x02, 0x04, 0x06, 0x10, 0x12, 0x14, 0x16, 0x20, 0x22, 0x24, 0x26,
                                 0x30, 0x32, 0x34, 0x36, 0x40, 0x80 };
static const double ranges[] = { 0.1, 0.2, 0.5, 1, 2, 5, 10, 20, 50 };
#define COUNT(a) ((int)(sizeof(a) / sizeof((a)[0])))
#define ENUMS(a) a, COUNT(a)

static const ParamDef params[] = {
    { P_MODE, L_BOARD, K_ENUM, 0, 0, 0, ENUMS(modes) },
    { P_SOURCE, L_BOARD, K_ENUM, 0, 0, 0, ENUMS(zeroToTwo) },
    { P_EXTDIV, L_BOARD, K_INT, 1, 1, 65536, NULL, 0 },
    { P_RATE, L_BOARD, K_RATE, 1e6, 0, MAX_SPEED, NULL, 0 },
    { P_EXTFREQ, L_BOARD, K_NUM, 1e6, 1, MAX_SPEED, NULL, 0 },
    { 6, L_BOARD, K_NUM, 0, 0, MAX_SPEED, NULL, 0 },                 /* tbExternalTimebaseOutFrequency */
    { 7, L_BOARD, K_ENUM, 0, 0, 0, ENUMS(zeroToTwo) },                /* tbExternalTriggerMode */
    { P_BLOCKLEN, L_BOARD, K_INT, 4096, 16, MEM_PER_INPUT, NULL, 0 },
    { P_DELAY, L_BOARD, K_NUM, -20, -100, 200, NULL, 0 },
    { P_NBLOCKS, L_BOARD, K_INT, 1, 1, 65535, NULL, 0 },
    { 11, L_BOARD, K_INT, 0, 0, 15, NULL, 0 },                        /* tbMuxMode */
    { P_SCOPELEN, L_BOARD, K_INT, 4096, 16, MEM_PER_INPUT, NULL, 0 },
    { P_SCOPEDELAY, L_BOARD, K_NUM, -20, -100, 200, NULL, 0 },
    { P_AUTOTRIG, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },
    { P_SINGLESHOT, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },
    { P_CNTLIMITON, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },
    { P_CNTLIMIT, L_BOARD, K_INT, 1000000, 16, MEM_PER_INPUT, NULL, 0 },
    { 18, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* tbCntEnableStopTrigger */
    { 19, L_BOARD, K_INT, 0, 0, MEM_PER_INPUT, NULL, 0 },             /* tbCntStopTrailer */
    { 20, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* tbEcrDualMode */
    { P_ECRPRE, L_BOARD, K_INT, 512, 0, MEM_PER_INPUT, NULL, 0 },
    { P_ECRPOST, L_BOARD, K_INT, 2048, 16, MEM_PER_INPUT, NULL, 0 },
    { P_ECRBLOCKS, L_BOARD, K_INT, 0, 0, 1000000, NULL, 0 },
    { 24, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* tbEcrEnableHoldoff */
    { 25, L_BOARD, K_INT, 0, 0, 1e9, NULL, 0 },                       /* tbEcrHoldoffTime */
    { 26, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* tbEcrEnableRetrigger */
    { 27, L_BOARD, K_INT, 0, 0, 1e9, NULL, 0 },                       /* tbEcrMaxRetriggertime */
    { 28, L_BOARD, K_INT, 1000000, 16, MEM_PER_INPUT, NULL, 0 },      /* tbEcrMaximumBlockLength */
    { 29, L_BOARD, K_INT, 1, 1, 65535, NULL, 0 },                     /* tbEcrDualSemicyclesNumDivider */
    { 30, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* tbEcrDualEnableRecLengthLimit */
    { 31, L_BOARD, K_INT, 1000000, 16, MEM_PER_INPUT, NULL, 0 },      /* tbEcrDualMaxRecLength */
    { 32, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* tbEcrDualEnableStopTrigger */
    { 33, L_BOARD, K_INT, 0, 0, MEM_PER_INPUT, NULL, 0 },             /* tbEcrDualStopTrailerSamples */
    { 43, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* modeQuasiPeak: only kept */
    { P_BURST, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                   /* modeBurstMeasurement */
    { 50, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* TrgGpsEnable */
    { 51, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* GPSAlwaysActive */
    { 52, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* HwUseEdgeInPps */
    { 53, L_BOARD, K_BOOL, 0, 0, 1, NULL, 0 },                        /* HwLxiModeEnable */
    { 54, L_BOARD, K_INT, 0, 0, 65535, NULL, 0 },                     /* P_LanTriggerConfig */
    { P_RECLEN, L_INPUT, K_RO, 0, 0, 0, NULL, 0 },
    { P_TRIGEVENTS, L_BOARD, K_RO, 0, 0, 0, NULL, 0 },
    { P_SAMPLELEN, L_INPUT, K_RO, 0, 0, 0, NULL, 0 },
    { P_INMODE, L_INPUT, K_ENUM, 1, 0, 0, ENUMS(inputModes) },
    { 101, L_INPUT, K_ENUM, 4, 0, 0, ENUMS(couplings) },              /* InputCoupling */
    { P_RANGE, L_INPUT, K_RANGE, 10, 0, 50, NULL, 0 },
    { P_OFFSET, L_INPUT, K_NUM, 50, -100, 100, NULL, 0 },
    { 104, L_INPUT, K_NUM, 4, 0, 20, NULL, 0 },                       /* IcpCurrent (mA) */
    { 105, L_INPUT, K_ENUM, 0, 0, 0, ENUMS(zeroToThree) },            /* FilterMode */
    { 106, L_INPUT, K_NUM, 1e6, 1, 10e6, NULL, 0 },                   /* FilterFreq */
    { 107, L_INPUT, K_ENUM, 0, 0, 0, ENUMS(zeroToThree) },            /* AveragingMode */
    { P_INVERT, L_INPUT, K_INT, 0, 0, 7, NULL, 0 },
    { P_PHYSF, L_INPUT, K_NUM, 1, -1e12, 1e12, NULL, 0 },
    { P_PHYSC, L_INPUT, K_NUM, 0, -1e12, 1e12, NULL, 0 },
    { 111, L_INPUT, K_BOOL, 0, 0, 1, NULL, 0 },                       /* TriggerOnly */
    { 112, L_INPUT, K_BOOL, 0, 0, 1, NULL, 0 },                       /* InputLock */
    { 113, L_INPUT, K_NUM, 0, -1e-3, 1e-3, NULL, 0 },                 /* PARAMETER_INPUT_DELAY (s) */
    { 114, L_INPUT, K_NUM, 0, -100, 100, NULL, 0 },                   /* PARAMETER_OFFSETCORR */
    { P_TRIGMODE, L_INPUT, K_TRIGMODE, 0, 0, 0, ENUMS(trigTypes) },
    { P_COMP0, L_INPUT, K_INT, 0, 0, 7, NULL, 0 },
    { 122, L_INPUT, K_INT, 0, 0, 5, NULL, 0 },                        /* TriggerComparatorMode1 */
    { 123, L_INPUT, K_INT, 0, 0, 3, NULL, 0 },                        /* SlewrateTriggerComparatorMode */
    { P_LEVELA, L_INPUT, K_NUM, 10, -100, 100, NULL, 0 },
    { P_LEVELB, L_INPUT, K_NUM, -10, -100, 100, NULL, 0 },
    { 126, L_INPUT, K_NUM, 10, -100, 100, NULL, 0 },                  /* StopTriggerLevelA */
    { 127, L_INPUT, K_NUM, -10, -100, 100, NULL, 0 },                 /* StopTriggerLevelB */
    { 128, L_INPUT, K_NUM, 1, 0, 100, NULL, 0 },                      /* SlewratetriggerHysteresis */
    { 129, L_INPUT, K_BOOL, 0, 0, 1, NULL, 0 },                       /* SlewrateTriggerShowProduct */
    { 130, L_INPUT, K_INT, 1, 1, 65535, NULL, 0 },                    /* SlewratetriggerDeltaTSamples */
    { 131, L_INPUT, K_INT, 0, 0, 1e9, NULL, 0 },                      /* TimerTriggerTSamples */
    { 132, L_INPUT, K_INT, 0, 0, 1e9, NULL, 0 },                      /* TimerTriggerT1Samples */
    { 133, L_INPUT, K_INT, 0, 0, 65535, NULL, 0 },                    /* CompressionStopConditionChangable */
    { P_RESETOVL, L_INPUT, K_BOOL, 0, 0, 1, NULL, 0 },
    { 140, L_INPUT, K_INT, 0, 0, 0, NULL, 0 },                        /* marker masks: no marker bits */
    { 141, L_INPUT, K_INT, 0, 0, 0, NULL, 0 },
    { 142, L_INPUT, K_INT, 0, 0, 0, NULL, 0 },
};
#define NPARAM COUNT(params)

static int param_index(int id)
{
    for (int i = 0; i < NPARAM; i++)
        if (params[i].id == id)
            return i;
    return -1;
}

static int in_list(const int *list, int n, int v)
{
    for (int i = 0; i < n; i++)
        if (list[i] == v)
            return 1;
    return 0;
}

/* Checks a value against the rules of its parameter; *out gets the value the recorder takes. */
static int check_value(const ParamDef *p, double v, double *out)
{
    if (isnan(v) || isinf(v))
        return E_INVALID_OPERATION;
    switch (p->kind) {
    case K_RO:
        return E_INVALID_OPERATION;
    case K_ENUM:
        if (v != floor(v) || !in_list(p->valid, p->nvalid, (int)v))
            return E_INVALID_OPERATION;
        break;
    case K_TRIGMODE:
        if (v != floor(v) || v < 0 || v > 0xFFFF || !in_list(p->valid, p->nvalid, (int)v & 0x7FFE))
            return E_INVALID_OPERATION;
        break;
    case K_BOOL:
        if (v != 0 && v != 1)
            return E_INVALID_OPERATION;
        break;
    case K_RATE: /* the next rate at or above the one asked for that divides the clock (max) by a whole number */
        if (v <= 0 || v > p->max)
            return E_INVALID_OPERATION;
        v = p->max / floor(p->max / v * (1 + 1e-12));
        break;
    case K_RANGE: /* the next input range at or above the one asked for */
        if (v <= 0 || v > p->max)
            return E_INVALID_OPERATION;
        for (int i = 0; i < COUNT(ranges); i++)
            if (ranges[i] >= v * (1 - 1e-12)) { v = ranges[i]; break; }
        break;
    case K_INT:
        v = floor(v + 0.5);
        /* fall through */
    default:
        if (v < p->min || v > p->max)
            return E_INVALID_OPERATION;
    }
    *out = v;
    return E_NOERROR;
}

/* ---- simulated recorders ------------------------------------------------------------------------- */

typedef struct { long long start, trig, length; int growing; } Block;

typedef struct { int board, input; char *key, *value; } Attr;

typedef struct {
    double prm[NPARAM], snap[NPARAM];
    TPC_AssociatedChannel assoc[MAX_ASSOC], massoc[MAX_ASSOC];
    int nassoc, nmassoc, overloadMeas;
    int etMode, etComp, etFlags, etTime, etTime2;
    double etLevel, etHyst;
} Input;

typedef struct {
    double prm[NPARAM], snap[NPARAM];
    Input in[SIM_INPUTS];
    int used, state, trig, mode, blocksDone, maxBlocks, swTrigger;
    double fs;
    long long len, pre, limit, armFrom, scanned, recorded, swAt;
    Block *blocks;
    int nblocks, capBlocks;
    unsigned char regs[256], twi[8][64];
} Board;

typedef struct Recorder {
    char url[256];
    int port, reachable, measNr, deviceError, settingsCounter, autoseqState, extStart;
    int clusters[TPC_MAX_BOARDS];
    double t0, calibrationEnd;
    TPC_DateTime startTime;
    struct timeval startWall;
    Board b[SIM_BOARDS];
    Attr *attrs, *mattrs;
    int nattrs, nmattrs;
    char *autoseq;
    unsigned long long diskUsed;
    struct Recorder *next;
} Recorder;

typedef struct {
    int raw, minmax, dev, board, input, block, resultLength;
    unsigned long long start, length;
    void *data;
    int *err;
} Deferred;

typedef void (*StatusCallback)(void *userData, int deviceIndex, TPC_DeviceStatus *status);

typedef struct {
    int used, defining, inSet, ndev, nreq, capReq;
    Recorder *dev[MAX_DEVICES];
    StatusCallback callback;
    void *userData;
    unsigned long long signature[MAX_DEVICES];
    double lastCall[MAX_DEVICES];
    Deferred *req;
    Recorder *setBackup;    /* copies of the recorders when TPC_BeginSetSystem was called */
} System;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_mutex_t dispatchLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t workerExit = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static int workerRunning, workerGeneration, liveWorkers;
static System systems[MAX_SYSTEMS];
static Recorder *recorders;

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec * 1e-9;
}

static TPC_DateTime to_datetime(struct timeval tv)
{
    struct tm tm;
    time_t t = tv.tv_sec;
    localtime_r(&t, &tm);
    TPC_DateTime d = { tm.tm_year + 1900, tm.tm_mon + 1, tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec, (int)(tv.tv_usec / 1000) };
    return d;
}

static char *dup_string(const char *s)
{
    return strdup(s ? s : "");
}

static void set_defaults(Recorder *r)
{
    for (int b = 0; b < SIM_BOARDS; b++) {
        for (int i = 0; i < NPARAM; i++) {
            r->b[b].prm[i] = params[i].def;
            for (int n = 0; n < SIM_INPUTS; n++)
                r->b[b].in[n].prm[i] = params[i].def;
        }
        r->clusters[b] = 1;
    }
}

/* "127.0.0.1:<port>" and "localhost:<port>" are simulated recorders; other hosts are not reachable. */
static int parse_url(const char *url, int *port)
{
    const char *colon = strrchr(url, ':');
    if (!colon)
        return 0;
    size_t hostLength = (size_t)(colon - url);
    int local = (hostLength == 9 && strncmp(url, "127.0.0.1", 9) == 0) || (hostLength == 9 && strncasecmp(url, "localhost", 9) == 0);
    char *end;
    long p = strtol(colon + 1, &end, 10);
    *port = (int)p;
    return local && *end == 0 && p > 0 && p < 65536;
}

static Recorder *find_recorder(const char *url)
{
    for (Recorder *r = recorders; r; r = r->next)
        if (strcmp(r->url, url) == 0)
            return r;
    Recorder *r = calloc(1, sizeof(Recorder));
    snprintf(r->url, sizeof(r->url), "%s", url);
    r->reachable = parse_url(url, &r->port);
    r->measNr = -1;
    set_defaults(r);
    r->next = recorders;
    recorders = r;
    return r;
}

static System *get_system(int id)
{
    int k = id / SYSTEM_STEP - 1;
    if (id % SYSTEM_STEP != 0 || k < 0 || k >= MAX_SYSTEMS || !systems[k].used)
        return NULL;
    return &systems[k];
}

/* A device index is its system id plus its position in the system. */
static int get_device(int index, Recorder **r)
{
    System *s = get_system(index - index % SYSTEM_STEP);
    if (!s || index % SYSTEM_STEP >= s->ndev)
        return E_NOT_INITIALIZED;
    *r = s->dev[index % SYSTEM_STEP];
    return (*r)->reachable ? E_NOERROR : E_COMMUNICATIONS;
}

static int get_board(int index, int board, Recorder **r, Board **b)
{
    int err = get_device(index, r);
    if (err)
        return err;
    if (board < 0 || board >= SIM_BOARDS)
        return E_INVALID_OPERATION;
    *b = &(*r)->b[board];
    return E_NOERROR;
}

static int get_input(int index, int board, int input, Recorder **r, Board **b, Input **in)
{
    int err = get_board(index, board, r, b);
    if (err)
        return err;
    if (input < 0 || input >= SIM_INPUTS)
        return E_INVALID_OPERATION;
    *in = &(*b)->in[input];
    return E_NOERROR;
}

static int recording(const Board *b)
{
    return b->state == RS_ARMED || b->state == RS_ACTIVE;
}

/* ---- signal model -------------------------------------------------------------------------------- */

static double amplitude(int board, int input) { return 0.5 * (board * SIM_INPUTS + input + 1); }
static double frequency(int board, int input) { return 1000.0 * (board * SIM_INPUTS + input + 1); }

/* The voltage at the input's connector, sample k after the measurement start. */
static double signal_at(const Board *b, int board, int input, long long k)
{
    double v = amplitude(board, input) * sin(2 * M_PI * frequency(board, input) * (double)k / b->fs);
    return ((int)b->in[input].snap[param_index(P_INVERT)] & 1) ? -v : v;
}

/* The input window of the measurement's settings: range is its span, offset the percentage of it below
 * zero (range 10 V, offset 20 %: -2 .. 8 V), as the control panel shows it. */
static void window(const Input *in, double *low, double *span)
{
    double range = in->snap[param_index(P_RANGE)];
    *low = -in->snap[param_index(P_OFFSET)] / 100 * range;
    *span = range;
}

static int to_raw(const Input *in, double v)
{
    double low, span;
    window(in, &low, &span);
    double raw = floor((v - low) / span * 65535 + 0.5);
    return raw < 0 ? 0 : raw > 65535 ? 65535 : (int)raw;
}

static double raw_to_volt(const Input *in, int raw)
{
    double low, span;
    window(in, &low, &span);
    return raw * span / 65535 + low;
}

static int overload(const Board *b, int board, int input)
{
    double low, span, a = amplitude(board, input);
    window(&b->in[input], &low, &span);
    return (a > low + span ? 1 : 0) | (-a < low ? 2 : 0);
}

static int input_active(const Input *in)
{
    return (int)in->snap[param_index(P_INMODE)] != 0;
}

/* Whether the level trigger of an input fires between samples k-1 and k. */
static int level_trigger(const Board *b, int board, int input, long long k)
{
    const Input *in = &b->in[input];
    int mode = (int)in->snap[param_index(P_TRIGMODE)];
    int comp = (int)in->snap[param_index(P_COMP0)];
    if ((mode & 0x8000) || (mode & 0x7FFE) == 0x80 || comp == 0 || !input_active(in))
        return 0;
    double low, span;
    window(in, &low, &span);
    double a = low + span / 2 + in->snap[param_index(P_LEVELA)] / 100 * span / 2;
    double bl = low + span / 2 + in->snap[param_index(P_LEVELB)] / 100 * span / 2;
    double lo = a < bl ? a : bl, hi = a < bl ? bl : a;
    double v0 = raw_to_volt(in, to_raw(in, signal_at(b, board, input, k - 1)));
    double v1 = raw_to_volt(in, to_raw(in, signal_at(b, board, input, k)));
    int in0 = v0 >= lo && v0 <= hi, in1 = v1 >= lo && v1 <= hi;
    switch (comp) {
    case 1: return v0 < a && v1 >= a;
    case 2: return v0 > a && v1 <= a;
    case 3: return (v0 < a && v1 >= a) || (v0 > a && v1 <= a);
    case 4: return !in0 && in1;
    case 5: return in0 && !in1;
    case 6: return v1 > a;
    case 7: return v1 < a;
    }
    return 0;
}

/* The first sample in [from, to) at which the board triggers (software trigger, scope auto trigger or
 * an input's level trigger), or -1; *scanned gets how far it looked. */
static long long find_trigger(Board *b, int board, long long from, long long to, long long *scanned)
{
    long long command = -1, level = -1;
    if (b->swTrigger)
        command = b->swAt > from ? b->swAt : from;
    if (b->mode == M_SCOPE && b->snap[param_index(P_AUTOTRIG)] != 0)
        command = from;
    long long end = command >= 0 && command < to ? command : to;
    if (end - from > SCAN_LIMIT)
        end = from + SCAN_LIMIT;
    for (int n = 0; n < SIM_INPUTS; n++)
        for (long long k = from > 1 ? from : 1; k < end; k++)
            if (level_trigger(b, board, n, k)) {
                end = level = k;
                break;
            }
    *scanned = end;
    long long found = level >= 0 ? level : command >= 0 && command == end ? command : -1;
    if (found >= 0)
        b->swTrigger = 0;
    return found;
}

static Block *add_block(Board *b)
{
    if (b->nblocks == b->capBlocks) {
        b->capBlocks = b->capBlocks ? 2 * b->capBlocks : 16;
        b->blocks = realloc(b->blocks, b->capBlocks * sizeof(Block));
    }
    Block *k = &b->blocks[b->nblocks++];
    memset(k, 0, sizeof(*k));
    return k;
}

static void stop_board(Recorder *r, Board *b, int state)
{
    b->state = state;
    b->trig = TS_NOT_ARMED;
    if (b->mode == M_CONTINUOUS)
        b->blocksDone = 1;
    for (int i = 0; i < b->nblocks; i++)
        b->blocks[i].growing = 0;
    r->diskUsed += (unsigned long long)b->recorded * SIM_INPUTS * 2;
}

/* Brings the recording of one board up to the samples that have passed by now. */
static void advance_board(Recorder *r, Board *b, int board, double now)
{
    if (!recording(b))
        return;
    long long target = (long long)((now - r->t0) * b->fs);
    int ecr = (b->mode & 0x0F) == M_ECR, dual = ecr && (b->mode & M_DUAL);
    if (b->mode == M_CONTINUOUS || dual) {
        int full = target >= b->limit;
        if (full)
            target = b->limit;
        b->blocks[0].length = target;
        if (b->mode == M_CONTINUOUS) {
            if (b->trig == TS_ARMED) {
                long long t = find_trigger(b, board, b->scanned, target, &b->scanned);
                if (t >= 0) {
                    b->blocks[0].trig = t;
                    b->trig = TS_TRIGGERED;
                }
            }
            b->recorded = target;
            if (full)
                stop_board(r, b, RS_STOPPED);
            return;
        }
        if (full) {
            b->recorded = target;
            stop_board(r, b, RS_STOPPED);
            return;
        }
    }
    for (;;) {
        if (b->trig == TS_ARMED) {
            long long from = b->armFrom > b->scanned ? b->armFrom : b->scanned;
            long long t = find_trigger(b, board, from, target, &b->scanned);
            if (t < 0)
                break;
            Block *k = add_block(b);
            k->trig = t;
            k->start = t - b->pre;
            k->length = b->len;
            b->trig = TS_TRIGGERED;
            b->state = RS_ACTIVE;
        }
        Block *k = &b->blocks[b->nblocks - 1];
        long long end = k->start + k->length;
        if (target < end)
            break;
        b->blocksDone++;
        int events = b->blocksDone;
        int single = b->mode == M_SINGLE || (b->mode == M_SCOPE && b->snap[param_index(P_SINGLESHOT)] != 0);
        if (single || (b->mode == M_BLOCKS && events >= b->maxBlocks) || (ecr && b->maxBlocks > 0 && events >= b->maxBlocks)
            || (long long)(b->nblocks + 1) * b->len > MEM_PER_INPUT) {
            b->recorded = end;
            if (dual)
                b->blocks[0].length = end;
            stop_board(r, b, RS_STOPPED);
            return;
        }
        b->armFrom = end + (b->pre > 0 ? b->pre : 0);
        b->scanned = end;
        b->trig = TS_ARMED;
        b->state = RS_ARMED;
    }
    b->recorded = target;
}

static void advance(Recorder *r)
{
    double now = now_seconds();
    for (int i = 0; i < SIM_BOARDS; i++)
        advance_board(r, &r->b[i], i, now);
    if (r->deviceError == E_NOERROR_IN_CALIBRATION && now >= r->calibrationEnd)
        r->deviceError = E_NOERROR;
    if (r->autoseqState == AS_RECSTART && !recording(&r->b[0]) && !recording(&r->b[1]))
        r->autoseqState = AS_STOPPED;
}

static void free_attrs(Attr *a, int n)
{
    for (int i = 0; i < n; i++) {
        free(a[i].key);
        free(a[i].value);
    }
    free(a);
}

static int start_measurement(Recorder *r)
{
    for (int i = 0; i < SIM_BOARDS; i++)
        if (recording(&r->b[i]))
            return E_INVALID_OPERATION;
    for (int i = 0; i < SIM_BOARDS; i++) {
        Board *b = &r->b[i];
        int mode = (int)b->prm[param_index(P_MODE)];
        long long len = mode == M_SCOPE ? (long long)b->prm[param_index(P_SCOPELEN)] : (long long)b->prm[param_index(P_BLOCKLEN)];
        long long blocks = mode == M_BLOCKS ? (long long)b->prm[param_index(P_NBLOCKS)] : 1;
        if (r->clusters[i] > 0 && len * blocks > MEM_PER_INPUT)
            return E_INVALID_OPERATION;
    }
    r->measNr++;
    r->t0 = now_seconds();
    gettimeofday(&r->startWall, NULL);
    r->startTime = to_datetime(r->startWall);
    free_attrs(r->mattrs, r->nmattrs);
    r->nmattrs = r->nattrs;
    r->mattrs = calloc(r->nattrs + 1, sizeof(Attr));
    for (int i = 0; i < r->nattrs; i++) {
        r->mattrs[i] = r->attrs[i];
        r->mattrs[i].key = dup_string(r->attrs[i].key);
        r->mattrs[i].value = dup_string(r->attrs[i].value);
    }
    for (int i = 0; i < SIM_BOARDS; i++) {
        Board *b = &r->b[i];
        memcpy(b->snap, b->prm, sizeof(b->prm));
        for (int n = 0; n < SIM_INPUTS; n++) {
            Input *in = &b->in[n];
            memcpy(in->snap, in->prm, sizeof(in->prm));
            memcpy(in->massoc, in->assoc, sizeof(in->assoc));
            in->nmassoc = in->nassoc;
            in->overloadMeas = 0;
        }
        b->nblocks = b->blocksDone = b->swTrigger = 0;
        b->recorded = b->scanned = 0;
        b->used = r->clusters[i] > 0;
        b->state = RS_IDLE;
        b->trig = TS_NOT_ARMED;
        if (!b->used)
            continue;
        b->mode = (int)b->snap[param_index(P_MODE)];
        /* A burst measurement records one block as single-block mode does, triggered by the start. */
        if (b->snap[param_index(P_BURST)] != 0) {
            b->mode = M_SINGLE;
            b->swTrigger = 1;
            b->swAt = 0;
        }
        double source = b->snap[param_index(P_SOURCE)];
        b->fs = source == 0 ? b->snap[param_index(P_RATE)]
              : b->snap[param_index(P_EXTFREQ)] / (source == 2 ? b->snap[param_index(P_EXTDIV)] : 1);
        int ecr = (b->mode & 0x0F) == M_ECR;
        if (b->mode == M_SCOPE || b->mode == M_BLOCKS || b->mode == M_SINGLE) {
            b->len = (long long)b->snap[param_index(b->mode == M_SCOPE ? P_SCOPELEN : P_BLOCKLEN)];
            double delay = b->snap[param_index(b->mode == M_SCOPE ? P_SCOPEDELAY : P_DELAY)];
            b->pre = (long long)floor(-delay / 100 * b->len + 0.5);
        } else if (ecr) {
            b->pre = (long long)b->snap[param_index(P_ECRPRE)];
            b->len = b->pre + (long long)b->snap[param_index(P_ECRPOST)];
        }
        b->maxBlocks = b->mode == M_BLOCKS ? (int)b->snap[param_index(P_NBLOCKS)] : ecr ? (int)b->snap[param_index(P_ECRBLOCKS)] : 1;
        b->limit = b->snap[param_index(P_CNTLIMITON)] != 0 ? (long long)b->snap[param_index(P_CNTLIMIT)] : MEM_PER_INPUT;
        b->armFrom = b->pre > 0 ? b->pre : 0;
        b->trig = TS_ARMED;
        b->state = RS_ARMED;
        if (b->mode == M_CONTINUOUS || (ecr && (b->mode & M_DUAL))) {
            Block *k = add_block(b);
            k->growing = 1;
            k->trig = -1;
            b->state = RS_ACTIVE;
        }
    }
    return E_NOERROR;
}

/* ---- errors ---------------------------------------------------------------------------------------- */

static const char *error_text(int code)
{
    switch (code) {
    case E_NOERROR: return "No error";
    case E_TRUNCATED: return "The result was truncated to the size of the buffer";
    case E_INVALID_OPERATION: return "Invalid operation or value";
    case E_UNSUPPORTED_PARAMETER: return "Parameter not supported";
    case E_ILLEGAL_REQUEST_TYPE: return "Illegal data request type";
    case E_DID_NOT_RUN: return "Data request was not processed";
    case E_FILE_NOT_FOUND: return "File not found";
    case E_COMMUNICATIONS: return "Communication with the device failed";
    case E_TIMEOUT: return "Timeout";
    case E_INVALID_TCH_FORMAT: return "Invalid data format";
    case E_NOERROR_IN_CALIBRATION: return "Device is calibrating";
    case E_NOERROR_IN_INIT: return "Device is initializing";
    case E_VERSION_CONFLICT: return "Server and client versions do not match";
    case E_INIT_FAILED: return "Device initialization failed";
    case E_DEFECTIVE: return "Hardware defective";
    case E_TEMPERATURE: return "Temperature out of range";
    case E_START_MEASUREMENT: return "Measurement could not be started";
    case E_REMOTE_NOT_AVAILABLE: return "Remote device not available";
    case E_COM_HARDWARE: return "Communication hardware error";
    case E_SYS_COMPATIBILITY: return "Command not supported by the system";
    case E_NOT_INITIALIZED: return "System or device not defined";
    case E_AUTOSEQ_ACTIVE: return "Autosequence already active";
    case E_DS_MEAS_CHANGED: return "Cannot get raw data buffer because the TransPC measurement changed after creation";
    }
    return NULL;
}

static int copy_string(char *buffer, int length, const char *text)
{
    if (!buffer || length <= 0)
        return E_TRUNCATED;
    snprintf(buffer, (size_t)length, "%s", text);
    return (int)strlen(text) >= length ? E_TRUNCATED : E_NOERROR;
}

int TPC_ErrorToString(int errorCode, char *buffer, int bufferLength)
{
    const char *text = error_text(errorCode);
    char unknown[64];
    if (!text) {
        snprintf(unknown, sizeof(unknown), "Unknown error %d", errorCode);
        text = unknown;
    }
    return copy_string(buffer, bufferLength, text);
}

int TPC_GetApiVersion(void)
{
    return API_VERSION;
}

/* ---- status and callbacks -------------------------------------------------------------------------- */

static void fill_status(Recorder *r, TPC_DeviceStatus *s)
{
    memset(s, 0, sizeof(*s));
    s->deviceError = r->reachable ? r->deviceError : E_REMOTE_NOT_AVAILABLE;
    s->measurementNumber = r->measNr;
    if (r->measNr >= 0)
        s->measurementStartTime = r->startTime;
    s->settingsChangesCounter = r->settingsCounter;
    s->autosequenceState = r->autoseqState;
    s->extStartState = r->extStart;
    s->tempStatus.CPUTemp = 42000;
    for (int i = 0; i < TPC_MAX_BOARDS; i++)
        s->clusterNrs[i] = r->clusters[i];
    for (int i = 0; i < SIM_BOARDS; i++) {
        Board *b = &r->b[i];
        TPC_BoardStatus *bs = &s->boards[i];
        bs->recordingState = b->state;
        bs->triggerState = b->trig;
        bs->blockCounter = b->blocksDone;
        bs->dataCounter = b->recorded;
        s->operationModes[i] = (int)(recording(b) || b->state != RS_IDLE ? b->mode : b->prm[param_index(P_MODE)]);
        s->tempStatus.BoardTemp[i] = 36000 + 500 * i + (recording(b) ? 4000 : 0);
        for (int n = 0; n < SIM_INPUTS; n++) {
            if (!recording(b) || !input_active(&b->in[n]))
                continue;
            bs->inputs[n].overloadLive = overload(b, i, n);
            b->in[n].overloadMeas |= bs->inputs[n].overloadLive;
        }
        for (int n = 0; n < SIM_INPUTS; n++)
            bs->inputs[n].overloadMeas = b->in[n].overloadMeas;
    }
}

static unsigned long long status_signature(const TPC_DeviceStatus *s)
{
    unsigned long long h = 1469598103934665603ULL;
    int values[4 + 3 * SIM_BOARDS];
    values[0] = s->deviceError;
    values[1] = s->measurementNumber;
    values[2] = s->autosequenceState * 16 + s->extStartState;
    values[3] = s->settingsChangesCounter;
    for (int i = 0; i < SIM_BOARDS; i++) {
        values[4 + 3 * i] = s->boards[i].recordingState * 16 + s->boards[i].triggerState;
        values[5 + 3 * i] = s->boards[i].blockCounter;
        values[6 + 3 * i] = s->boards[i].inputs[0].overloadMeas;
    }
    for (int i = 0; i < COUNT(values); i++)
        h = (h ^ (unsigned)values[i]) * 1099511628211ULL;
    return h;
}

typedef struct { StatusCallback callback; void *userData; int device; TPC_DeviceStatus status; } Call;

/* Every 20 ms: advances all recordings and calls each system's status callback for devices whose
 * status changed (or, while recording, every 200 ms for the data counters), outside the API lock.
 * The thread ends when the last system is deleted (TPC_NewSystem starts a new one). */
static void *worker_main(void *arg)
{
    int generation = (int)(intptr_t)arg;
    static Call calls[MAX_SYSTEMS * MAX_DEVICES];
    for (;;) {
        usleep(20000);
        int n = 0, used = 0;
        pthread_mutex_lock(&dispatchLock);
        pthread_mutex_lock(&lock);
        for (int k = 0; k < MAX_SYSTEMS; k++)
            used |= systems[k].used;
        if (generation != workerGeneration || !used) {
            if (generation == workerGeneration)
                workerRunning = 0;
            liveWorkers--;
            pthread_cond_broadcast(&workerExit);
            pthread_mutex_unlock(&lock);
            pthread_mutex_unlock(&dispatchLock);
            break;
        }
        double now = now_seconds();
        for (Recorder *r = recorders; r; r = r->next)
            if (r->reachable)
                advance(r);
        for (int k = 0; k < MAX_SYSTEMS; k++) {
            System *s = &systems[k];
            if (!s->used || s->defining || !s->callback)
                continue;
            for (int d = 0; d < s->ndev; d++) {
                Call *c = &calls[n];
                fill_status(s->dev[d], &c->status);
                unsigned long long sig = status_signature(&c->status);
                int active = recording(&s->dev[d]->b[0]) || recording(&s->dev[d]->b[1]);
                if (sig == s->signature[d] && !(active && now - s->lastCall[d] >= 0.2))
                    continue;
                s->signature[d] = sig;
                s->lastCall[d] = now;
                c->callback = s->callback;
                c->userData = s->userData;
                c->device = (k + 1) * SYSTEM_STEP + d;
                n++;
            }
        }
        pthread_mutex_unlock(&lock);
        for (int i = 0; i < n; i++)
            calls[i].callback(calls[i].userData, calls[i].device, &calls[i].status);
        pthread_mutex_unlock(&dispatchLock);
    }
    return NULL;
}

int TPC_SetStatusCallbackSystem(int systemId, StatusCallback callback, void *userData)
{
    /* Waits for a dispatch in progress, so the old callback is not called after this returns
     * (unless called from within a callback). */
    int inWorker = workerRunning && pthread_equal(pthread_self(), worker);
    if (!inWorker)
        pthread_mutex_lock(&dispatchLock);
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    if (s) {
        s->callback = callback;
        s->userData = userData;
        memset(s->signature, 0, sizeof(s->signature));
    }
    pthread_mutex_unlock(&lock);
    if (!inWorker)
        pthread_mutex_unlock(&dispatchLock);
    return s ? E_NOERROR : E_NOT_INITIALIZED;
}

int TPC_GetDeviceStatus(int deviceIndex, void *status, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (err == E_COMMUNICATIONS)
        err = E_NOERROR;
    if (!err && size < (int)sizeof(TPC_DeviceStatus))
        err = E_TRUNCATED;
    if (!err) {
        if (r->reachable)
            advance(r);
        fill_status(r, (TPC_DeviceStatus *)status);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* ---- system definition ----------------------------------------------------------------------------- */

int TPC_NewSystem(int *systemId)
{
    pthread_mutex_lock(&lock);
    int err = E_INVALID_OPERATION;
    for (int k = 0; k < MAX_SYSTEMS; k++)
        if (!systems[k].used) {
            memset(&systems[k], 0, sizeof(System));
            systems[k].used = 1;
            *systemId = (k + 1) * SYSTEM_STEP;
            err = E_NOERROR;
            break;
        }
    if (!err && !workerRunning) {
        pthread_attr_t attr;
        pthread_attr_init(&attr);
        pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
        workerRunning = 1;
        liveWorkers++;
        pthread_create(&worker, &attr, worker_main, (void *)(intptr_t)++workerGeneration);
        pthread_attr_destroy(&attr);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_DeleteSystem(int systemId)
{
    TPC_SetStatusCallbackSystem(systemId, NULL, NULL);
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    if (s) {
        free(s->req);
        free(s->setBackup);
        memset(s, 0, sizeof(System));
    }
    pthread_mutex_unlock(&lock);
    return s ? E_NOERROR : E_NOT_INITIALIZED;
}

int TPC_TerminateTpcAccess(void)
{
    pthread_mutex_lock(&lock);
    workerRunning = 0;
    workerGeneration++;
    memset(systems, 0, sizeof(systems));
    while (liveWorkers > 0 && !pthread_equal(pthread_self(), worker))
        pthread_cond_wait(&workerExit, &lock);
    pthread_mutex_unlock(&lock);
    return E_NOERROR;
}

int TPC_BeginSystemDefinitionSystem(int systemId)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    if (s)
        s->defining = 1;
    pthread_mutex_unlock(&lock);
    return s ? E_NOERROR : E_NOT_INITIALIZED;
}

int TPC_AddDeviceSystemEx(int systemId, const char *url, int receiveTimeout, int sendTimeout, int *deviceIndex)
{
    (void)receiveTimeout;
    (void)sendTimeout;
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : !s->defining || !url || s->ndev == MAX_DEVICES ? E_INVALID_OPERATION : E_NOERROR;
    for (int d = 0; !err && d < s->ndev; d++)
        if (strcmp(s->dev[d]->url, url) == 0)
            err = E_INVALID_OPERATION;
    if (!err) {
        s->dev[s->ndev] = find_recorder(url);
        *deviceIndex = systemId + s->ndev++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_RemoveDeviceSystem(int systemId, const char *url)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : E_INVALID_OPERATION;
    for (int d = 0; s && s->defining && url && d < s->ndev; d++)
        if (strcmp(s->dev[d]->url, url) == 0) {
            memmove(&s->dev[d], &s->dev[d + 1], (size_t)(s->ndev - d - 1) * sizeof(Recorder *));
            s->ndev--;
            err = E_NOERROR;
            break;
        }
    pthread_mutex_unlock(&lock);
    return err;
}

/* Connects the devices defined: the first one that cannot be reached gives the result. */
int TPC_EndSystemDefinitionSystem(int systemId, int connectionTimeoutMilliseconds)
{
    (void)connectionTimeoutMilliseconds;
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : !s->defining ? E_INVALID_OPERATION : E_NOERROR;
    if (!err) {
        s->defining = 0;
        memset(s->signature, 0, sizeof(s->signature));
        for (int d = 0; d < s->ndev; d++)
            if (!s->dev[d]->reachable && !err)
                err = E_REMOTE_NOT_AVAILABLE;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_NumDevicesSystem(int systemId, int *numDevices)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    if (s)
        *numDevices = s->ndev;
    pthread_mutex_unlock(&lock);
    return s ? E_NOERROR : E_NOT_INITIALIZED;
}

int TPC_GetDeviceUrlSystem(int systemId, int index, char *url, int urlLength)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : index < 0 || index >= s->ndev ? E_INVALID_OPERATION : copy_string(url, urlLength, s->dev[index]->url);
    pthread_mutex_unlock(&lock);
    return err;
}

static TPC_DateTime calibration_date(int year)
{
    TPC_DateTime d = { year, 3, 14, 9, 30, 0, 0 };
    return d;
}

int TPC_GetDeviceInfo(int deviceIndex, void *deviceInfo, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && size < (int)sizeof(TPC_DeviceInfo))
        err = E_TRUNCATED;
    if (!err) {
        TPC_DeviceInfo *info = deviceInfo;
        uint64_t mac;
        memset(info, 0, sizeof(*info));
        sim_identity(r->port, info->deviceName, sizeof(info->deviceName), info->deviceDescription, sizeof(info->deviceDescription), &mac);
        info->deviceId = mac;
        info->deviceMACAddress = (int64_t)mac;
        info->serverSoftwareVersion = 40203;
        info->simulatedHardware = 1;
        info->installedBoards = (1 << SIM_BOARDS) - 1;
        info->useLocalTime = 1;
        info->serverPort1 = r->port;
        info->targetPort = r->port;
        snprintf(info->dataFileName, sizeof(info->dataFileName), "Measurement_%d.tpc5", r->port);
        info->numberOfBackupFiles = 1;
        info->hdFlushInterval = 1000;
        info->modelType = 1;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetBoardInfo(int deviceIndex, int boardAddress, TPC_BoardInfo *info, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    int err = get_board(deviceIndex, boardAddress, &r, &b);
    if (!err && size < (int)sizeof(TPC_BoardInfo))
        err = E_TRUNCATED;
    if (!err) {
        memset(info, 0, sizeof(*info));
        info->boardClass = 1;
        info->hardwareVersion = 10200;
        info->serialNr = r->port * 100 + boardAddress;
        info->driverVersion = 20100;
        info->firmwareVersion = 30401;
        info->numberOfInputs = SIM_INPUTS;
        info->maxMemory = BOARD_MEMORY;
        info->maxSpeed = MAX_SPEED;
        info->operationModeOptions = 1;
        info->averageOptions = 1;
        info->triggerOptions = 1;
        info->lastFactoryCalibration = calibration_date(2023);
        info->lastUserCalibration = calibration_date(2024);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetInputInfo(int deviceIndex, int boardAddress, int inputNumber, TPC_InputInfo *info, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err && size < (int)sizeof(TPC_InputInfo))
        err = E_TRUNCATED;
    if (!err) {
        memset(info, 0, sizeof(*info));
        info->inputClass = 1;
        info->hardwareVersion = 10100;
        info->maxAdcSpeed = (int)MAX_SPEED;
        info->adcResolution = 16;
        info->offsetOptions = 1;
        info->filterOptions = 1;
        info->diffOptions = 1;
        info->inputCouplingOptions = 3;
        for (int i = 0; i < COUNT(ranges); i++)
            info->inputRanges[i] = ranges[i];
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_ResetConfigurationSystem(int systemId)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = s ? E_NOERROR : E_NOT_INITIALIZED;
    for (int d = 0; s && d < s->ndev; d++)
        if (recording(&s->dev[d]->b[0]) || recording(&s->dev[d]->b[1]))
            err = E_INVALID_OPERATION;
    for (int d = 0; !err && d < s->ndev; d++) {
        set_defaults(s->dev[d]);
        s->dev[d]->settingsCounter++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetClusterNumbers(int deviceIndex, int *clusterNumbers)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err)
        memcpy(clusterNumbers, r->clusters, sizeof(r->clusters));
    pthread_mutex_unlock(&lock);
    return err;
}

/* Boards that are not installed must stay in cluster 0; 0 takes a board out of the measurement. */
int TPC_SetClusterNumbers(int deviceIndex, const int *clusterNumbers)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    for (int i = 0; !err && i < TPC_MAX_BOARDS; i++)
        if (clusterNumbers[i] < 0 || (i >= SIM_BOARDS && clusterNumbers[i] != 0) || (i < SIM_BOARDS && recording(&r->b[i])))
            err = E_INVALID_OPERATION;
    if (!err) {
        memcpy(r->clusters, clusterNumbers, sizeof(r->clusters));
        r->settingsCounter++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* ---- parameters and attributes ---------------------------------------------------------------------- */

/* The place a parameter is kept: board level ones with the board, the others with the input. */
static double *param_slot(Board *b, Input *in, int index, int snapshot)
{
    if (params[index].level == L_BOARD)
        return snapshot ? &b->snap[index] : &b->prm[index];
    return snapshot ? &in->snap[index] : &in->prm[index];
}

static double read_only_value(Board *b, int id)
{
    if (id == P_RECLEN)
        return b->blocksDone;
    if (id == P_TRIGEVENTS)
        return b->nblocks - ((b->mode == M_CONTINUOUS || ((b->mode & 0x0F) == M_ECR && (b->mode & M_DUAL))) ? 1 : 0);
    return b->mode == M_CONTINUOUS ? (double)b->recorded : (double)b->len;
}

int TPC_SetParameter(int deviceIndex, int boardAddress, int inputNumber, int parameter, double value)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    int index = param_index(parameter);
    if (!err && index < 0)
        err = E_UNSUPPORTED_PARAMETER;
    if (!err) {
        advance(r);
        if (recording(b) && b->mode != M_SCOPE && parameter != P_RESETOVL)
            err = E_INVALID_OPERATION;   /* settings are fixed while a measurement runs (scope mode excepted) */
    }
    double accepted;
    if (!err)
        err = check_value(&params[index], value, &accepted);
    if (!err && parameter == P_RESETOVL) {
        if (accepted != 0)
            in->overloadMeas = 0;
    } else if (!err) {
        /* Only a new value changes the settings (the control panel writes back what it shows). */
        int changed = *param_slot(b, in, index, 0) != accepted;
        *param_slot(b, in, index, 0) = accepted;
        /* The boards of one cluster share their time base: a board parameter goes to all of them. */
        if (params[index].level == L_BOARD && r->clusters[b - r->b] > 0)
            for (int i = 0; i < SIM_BOARDS; i++)
                if (r->clusters[i] == r->clusters[b - r->b]) {
                    changed |= r->b[i].prm[index] != accepted;
                    r->b[i].prm[index] = accepted;
                }
        if (changed)
            r->settingsCounter++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetParameter(int deviceIndex, int boardAddress, int inputNumber, int parameter, double *value)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    int index = param_index(parameter);
    if (!err && index < 0)
        err = E_UNSUPPORTED_PARAMETER;
    if (!err) {
        advance(r);
        *value = params[index].kind == K_RO ? read_only_value(b, parameter)
               : parameter == P_RESETOVL ? 0 : *param_slot(b, in, index, 0);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* The settings a measurement was started with. */
int TPC_GetMetaDataParameter(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, int parameter, double *value)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    int index = param_index(parameter);
    if (!err && index < 0)
        err = E_UNSUPPORTED_PARAMETER;
    if (!err && (measurementNumber != r->measNr || r->measNr < 0))
        err = E_INVALID_OPERATION;
    if (!err) {
        advance(r);
        *value = params[index].kind == K_RO ? read_only_value(b, parameter)
               : parameter == P_RESETOVL ? 0 : *param_slot(b, in, index, 1);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

static Attr *find_attr(Attr *a, int n, int board, int input, const char *key)
{
    for (int i = 0; i < n; i++)
        if (a[i].board == board && a[i].input == input && strcmp(a[i].key, key) == 0)
            return &a[i];
    return NULL;
}

int TPC_SetAttribute(int deviceIndex, int boardAddress, int inputNumber, const char *key, const char *value)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err && (!key || !*key))
        err = E_INVALID_OPERATION;
    if (!err) {
        Attr *a = find_attr(r->attrs, r->nattrs, boardAddress, inputNumber, key);
        if (!a) {
            r->attrs = realloc(r->attrs, (size_t)(r->nattrs + 1) * sizeof(Attr));
            a = &r->attrs[r->nattrs++];
            a->board = boardAddress;
            a->input = inputNumber;
            a->key = dup_string(key);
            a->value = NULL;
        }
        free(a->value);
        a->value = dup_string(value);
        r->settingsCounter++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* A key that was never set reads as an empty text. */
static int get_attr(Attr *attrs, int n, int deviceIndex, int board, int input, const char *key, char *value, int length)
{
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, board, input, &r, &b, &in);
    if (!err) {
        Attr *a = key ? find_attr(attrs ? attrs : r->attrs, attrs ? n : r->nattrs, board, input, key) : NULL;
        err = copy_string(value, length, a ? a->value : "");
    }
    return err;
}

int TPC_GetAttribute(int deviceIndex, int boardAddress, int inputNumber, const char *key, char *value, int valueLength)
{
    pthread_mutex_lock(&lock);
    int err = get_attr(NULL, 0, deviceIndex, boardAddress, inputNumber, key, value, valueLength);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetMetaDataAttribute(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, const char *key, char *value, int valueLength)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && (measurementNumber != r->measNr || r->measNr < 0))
        err = E_INVALID_OPERATION;
    if (!err)
        err = get_attr(r->mattrs, r->nmattrs, deviceIndex, boardAddress, inputNumber, key, value, valueLength);
    pthread_mutex_unlock(&lock);
    return err;
}

typedef int (*AttributeCallback)(void *userData, int boardAddress, int inputNumber, const char *key, const char *value);

/* Calls back outside the lock, from a copy, so the callback may use the API. */
static int enumerate_attrs(int deviceIndex, int measurementNumber, int meta, AttributeCallback callback, void *userData)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && meta && (measurementNumber != r->measNr || r->measNr < 0))
        err = E_INVALID_OPERATION;
    Attr *copy = NULL;
    int n = 0;
    if (!err) {
        Attr *a = meta ? r->mattrs : r->attrs;
        n = meta ? r->nmattrs : r->nattrs;
        copy = calloc((size_t)n + 1, sizeof(Attr));
        for (int i = 0; i < n; i++) {
            copy[i] = a[i];
            copy[i].key = dup_string(a[i].key);
            copy[i].value = dup_string(a[i].value);
        }
    }
    pthread_mutex_unlock(&lock);
    for (int i = 0; !err && i < n; i++)
        if (!callback(userData, copy[i].board, copy[i].input, copy[i].key, copy[i].value))
            break;
    free_attrs(copy, n);
    return err;
}

int TPC_GetAllAttributes(int deviceIndex, AttributeCallback callback, void *userData)
{
    return enumerate_attrs(deviceIndex, 0, 0, callback, userData);
}

int TPC_GetAllMetaDataAttributes(int deviceIndex, int measurementNumber, AttributeCallback callback, void *userData)
{
    return enumerate_attrs(deviceIndex, measurementNumber, 1, callback, userData);
}

static int copy_channels(const TPC_AssociatedChannel *from, int n, TPC_AssociatedChannel *to, int *count)
{
    int err = n > *count ? E_TRUNCATED : E_NOERROR;
    if (n > *count)
        n = *count;
    memcpy(to, from, (size_t)n * sizeof(*to));
    *count = n;
    return err;
}

int TPC_GetAssociatedChannels(int deviceIndex, int boardAddress, int inputNumber, TPC_AssociatedChannel *channels, int *count)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err)
        err = copy_channels(in->assoc, in->nassoc, channels, count);
    pthread_mutex_unlock(&lock);
    return err;
}

/* Each channel must exist on the device and may not be the input itself. */
int TPC_SetAssociatedChannels(int deviceIndex, int boardAddress, int inputNumber, const TPC_AssociatedChannel *channels, int count)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err && (count < 0 || count > MAX_ASSOC))
        err = E_INVALID_OPERATION;
    for (int i = 0; !err && i < count; i++) {
        const TPC_AssociatedChannel *c = &channels[i];
        if (c->BoardAddress < 0 || c->BoardAddress >= SIM_BOARDS || c->InputNumber < 0 || c->InputNumber >= SIM_INPUTS
            || (c->BoardAddress == boardAddress && c->InputNumber == inputNumber))
            err = E_INVALID_OPERATION;
    }
    if (!err) {
        memcpy(in->assoc, channels, (size_t)count * sizeof(*channels));
        in->nassoc = count;
        r->settingsCounter++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetMetaDataAssociatedChannels(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, TPC_AssociatedChannel *channels, int *count)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err && (measurementNumber != r->measNr || r->measNr < 0))
        err = E_INVALID_OPERATION;
    if (!err)
        err = copy_channels(in->massoc, in->nmassoc, channels, count);
    pthread_mutex_unlock(&lock);
    return err;
}

/* BeginSet keeps a copy of the system's recorders; CancelSet puts it back, EndSet drops it. */
int TPC_BeginSetSystem(int systemId)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : s->inSet ? E_INVALID_OPERATION : E_NOERROR;
    if (!err) {
        s->setBackup = malloc((size_t)(s->ndev + 1) * sizeof(Recorder));
        for (int d = 0; d < s->ndev; d++)
            s->setBackup[d] = *s->dev[d];
        s->inSet = 1;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

static int end_set(int systemId, int cancel)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : !s->inSet ? E_INVALID_OPERATION : E_NOERROR;
    if (!err) {
        for (int d = 0; cancel && d < s->ndev; d++)
            for (int i = 0; i < SIM_BOARDS; i++) {
                memcpy(s->dev[d]->b[i].prm, s->setBackup[d].b[i].prm, sizeof(s->dev[d]->b[i].prm));
                for (int n = 0; n < SIM_INPUTS; n++)
                    memcpy(s->dev[d]->b[i].in[n].prm, s->setBackup[d].b[i].in[n].prm, sizeof(s->dev[d]->b[i].in[n].prm));
            }
        free(s->setBackup);
        s->setBackup = NULL;
        s->inSet = 0;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_EndSetSystem(int systemId)
{
    return end_set(systemId, 0);
}

int TPC_CancelSetSystem(int systemId)
{
    return end_set(systemId, 1);
}

int TPC_SetTrigger(int deviceIndex, int boardAddress, int inputNumber, int mode, int comparatorMode, int flags,
                   double level, double hysteresis, int time, int time2)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err && (level < -100 || level > 100 || hysteresis < 0 || hysteresis > 100 || time < 0 || time2 < 0))
        err = E_INVALID_OPERATION;
    if (!err) {
        in->etMode = mode;
        in->etComp = comparatorMode;
        in->etFlags = flags;
        in->etLevel = level;
        in->etHyst = hysteresis;
        in->etTime = time;
        in->etTime2 = time2;
        r->settingsCounter++;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetTrigger(int deviceIndex, int boardAddress, int inputNumber, int *mode, int *comparatorMode, int *flags,
                   double *level, double *hysteresis, int *time, int *time2)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err) {
        *mode = in->etMode;
        *comparatorMode = in->etComp;
        *flags = in->etFlags;
        *level = in->etLevel;
        *hysteresis = in->etHyst;
        *time = in->etTime;
        *time2 = in->etTime2;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* ---- commands -------------------------------------------------------------------------------------- */

static int command(Recorder *r, int cmd)
{
    switch (cmd) {
    case CMD_START:
    case CMD_START_GPS:
        return start_measurement(r);
    case CMD_STOP:
        for (int i = 0; i < SIM_BOARDS; i++)
            if (recording(&r->b[i]))
                stop_board(r, &r->b[i], r->b[i].mode == M_CONTINUOUS ? RS_STOPPED : RS_ABORTED);
        if (r->autoseqState == AS_RECSTART)
            r->autoseqState = AS_STOPPED;
        return E_NOERROR;
    case CMD_TRIGGER: {
        /* One instant for all boards: they trigger together, at the same sample. */
        double now = now_seconds();
        for (int i = 0; i < SIM_BOARDS; i++) {
            Board *b = &r->b[i];
            if (recording(b) && b->trig == TS_ARMED) {
                b->swTrigger = 1;
                b->swAt = (long long)((now - r->t0) * b->fs);
            }
        }
        return E_NOERROR;
    }
    case CMD_ARM_EXT:
    case CMD_DISARM_EXT:
        r->extStart = cmd == CMD_ARM_EXT;
        return E_NOERROR;
    }
    return E_INVALID_OPERATION;
}

int TPC_ExecuteSystemCommandSystem(int systemId, int cmd)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    int err = !s ? E_NOT_INITIALIZED : s->defining ? E_INVALID_OPERATION : E_NOERROR;
    for (int d = 0; !err && d < s->ndev; d++)
        if (!s->dev[d]->reachable)
            err = E_COMMUNICATIONS;
    for (int d = 0; !err && d < s->ndev; d++) {
        advance(s->dev[d]);
        err = command(s->dev[d], cmd);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* Calibration takes one second, during which the device reports NoErrorInCalibration. */
static int calibrate(int deviceIndex)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && (recording(&r->b[0]) || recording(&r->b[1])))
        err = E_INVALID_OPERATION;
    if (!err) {
        r->deviceError = E_NOERROR_IN_CALIBRATION;
        r->calibrationEnd = now_seconds() + 1;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_StartCalibration(int deviceIndex)
{
    return calibrate(deviceIndex);
}

int TPC_Solrilor_StartCalibration(int deviceIndex, int cmd)
{
    return cmd < 0 ? E_INVALID_OPERATION : calibrate(deviceIndex);
}

/* Raw access: each board has a 256 byte register space (type is the address) and each amplifier a
 * 64 byte TWI space; a TWI transfer writes the bytes and reads them back. */
static int device_io(int deviceIndex, int boardAddress, int type, unsigned count, void *data, int write)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    int err = get_board(deviceIndex, boardAddress, &r, &b);
    if (!err && (type < 0 || !data || (unsigned)type + count > sizeof(b->regs)))
        err = E_INVALID_OPERATION;
    if (!err && write)
        memcpy(&b->regs[type], data, count);
    else if (!err)
        memcpy(data, &b->regs[type], count);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_WriteDev(int deviceIndex, int boardAddress, int type, unsigned count, void *data, unsigned aux1, unsigned aux2)
{
    (void)aux1;
    (void)aux2;
    return device_io(deviceIndex, boardAddress, type, count, data, 1);
}

int TPC_ReadDev(int deviceIndex, int boardAddress, int type, unsigned count, void *data, unsigned aux1, unsigned aux2)
{
    (void)aux1;
    (void)aux2;
    return device_io(deviceIndex, boardAddress, type, count, data, 0);
}

int TPC_ReadWriteTwi(int deviceIndex, int boardAddress, int amplifier, int count, unsigned char *data)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    int err = get_board(deviceIndex, boardAddress, &r, &b);
    if (!err && (amplifier < 0 || amplifier >= 8 || count < 0 || count > 64 || !data))
        err = E_INVALID_OPERATION;
    if (!err) {
        memcpy(b->twi[amplifier], data, (size_t)count);
        memcpy(data, b->twi[amplifier], (size_t)count);
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetFreeDiskSpace(int deviceIndex, unsigned long long *freeDiskSpace, unsigned long long *totalDiskSpace)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err) {
        *totalDiskSpace = DISK_TOTAL;
        *freeDiskSpace = r->diskUsed >= DISK_TOTAL ? 0 : DISK_TOTAL - r->diskUsed;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

/* ---- autosequence ---------------------------------------------------------------------------------- */

int TPC_LoadAutosequence(int deviceIndex, char *text, int textLength)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && (!text || textLength < 0))
        err = E_INVALID_OPERATION;
    if (!err && r->autoseqState == AS_RECSTART)
        err = E_AUTOSEQ_ACTIVE;
    if (!err) {
        free(r->autoseq);
        r->autoseq = strndup(text, (size_t)textLength);
        r->autoseqState = *r->autoseq ? AS_LOADED : AS_IDLE;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetAutoSequence(int deviceIndex, char *text, int textLength)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err)
        err = copy_string(text, textLength, r->autoseq ? r->autoseq : "");
    pthread_mutex_unlock(&lock);
    return err;
}

/* Runs the loaded sequence's recording: a measurement with the current settings. */
int TPC_StartAutoSequence(int deviceIndex)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && r->autoseqState == AS_RECSTART)
        err = E_AUTOSEQ_ACTIVE;
    else if (!err && (!r->autoseq || !*r->autoseq))
        err = E_INVALID_OPERATION;
    if (!err)
        err = start_measurement(r);
    if (!err)
        r->autoseqState = AS_RECSTART;
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_StopAutoSequence(int deviceIndex)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    int err = get_device(deviceIndex, &r);
    if (!err && r->autoseqState != AS_RECSTART)
        err = E_INVALID_OPERATION;
    if (!err)
        err = command(r, CMD_STOP);
    pthread_mutex_unlock(&lock);
    return err;
}

/* ---- meta data and data ---------------------------------------------------------------------------- */

static void fill_tmeta(Recorder *r, Board *b, int board, const Block *k, TPC_TMetaData *m)
{
    memset(m, 0, sizeof(*m));
    m->growing = k->growing;
    m->timeBaseSource = (int)b->snap[param_index(P_SOURCE)];
    m->sampleRate = b->fs;
    m->externalClockDivisor = (int)b->snap[param_index(P_EXTDIV)];
    struct timeval tv = r->startWall;
    long long us = (long long)floor((double)k->start / b->fs * 1e6);
    tv.tv_sec += us / 1000000;
    tv.tv_usec += us % 1000000;
    if (tv.tv_usec < 0) { tv.tv_usec += 1000000; tv.tv_sec--; }
    if (tv.tv_usec >= 1000000) { tv.tv_usec -= 1000000; tv.tv_sec++; }
    m->startTime = to_datetime(tv);
    m->triggerTime = k->trig >= 0 ? (int64_t)floor((double)k->trig / b->fs * 1e12 + 0.5) : -1;
    m->triggerSample = k->trig >= 0 ? k->trig - k->start : -1;
    m->blockLength = k->length;
    m->stopTriggerSample = -1;
    m->singleChannel = (b->mode & 0x0F) == M_ECR && !(b->mode & 0x80);
    m->boardAddress = board;
    m->inputNumber = -1;
}

static int get_block(int deviceIndex, int boardAddress, int blockNumber, int measurementNumber, Recorder **r, Board **b)
{
    int err = get_board(deviceIndex, boardAddress, r, b);
    if (!err && (measurementNumber != (*r)->measNr || (*r)->measNr < 0 || !(*b)->used))
        err = E_INVALID_OPERATION;
    if (!err) {
        advance(*r);
        if (blockNumber < 0 || blockNumber >= (*b)->nblocks)
            err = E_INVALID_OPERATION;
    }
    return err;
}

/* The meta data of a block is given once it is recorded; a growing block's (continuous) at once. */
static int finished_or_growing(const Board *b, const Block *k)
{
    return k->growing || k->start + k->length <= b->recorded;
}

int TPC_GetTMetaData(int deviceIndex, int boardAddress, int blockNumber, int measurementNumber, TPC_TMetaData *metaData, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    int err = size < (int)sizeof(TPC_TMetaData) ? E_TRUNCATED : get_block(deviceIndex, boardAddress, blockNumber, measurementNumber, &r, &b);
    if (!err && !finished_or_growing(b, &b->blocks[blockNumber]))
        err = E_INVALID_OPERATION;
    if (!err)
        fill_tmeta(r, b, boardAddress, &b->blocks[blockNumber], metaData);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetAllTMetaData(int deviceIndex, int boardAddress, int firstBlock, int lastBlock, int measurementNumber, TPC_TMetaData *metaData, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    int err = lastBlock < firstBlock ? E_INVALID_OPERATION
            : size < (lastBlock - firstBlock + 1) * (int)sizeof(TPC_TMetaData) ? E_TRUNCATED
            : get_block(deviceIndex, boardAddress, firstBlock, measurementNumber, &r, &b);
    if (!err && (lastBlock >= b->nblocks || !finished_or_growing(b, &b->blocks[lastBlock])))
        err = E_INVALID_OPERATION;
    for (int i = firstBlock; !err && i <= lastBlock; i++)
        fill_tmeta(r, b, boardAddress, &b->blocks[i], &metaData[i - firstBlock]);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetYMetaData(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, TPC_YMetaData *metaData, int size)
{
    pthread_mutex_lock(&lock);
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = size < (int)sizeof(TPC_YMetaData) ? E_TRUNCATED : get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err && (measurementNumber != r->measNr || r->measNr < 0))
        err = E_INVALID_OPERATION;
    if (!err) {
        double low, span;
        window(in, &low, &span);
        double factor = in->snap[param_index(P_PHYSF)], constant = in->snap[param_index(P_PHYSC)];
        memset(metaData, 0, sizeof(*metaData));
        metaData->inputActive = b->used && input_active(in);
        metaData->analogMask = 0xFFFF;
        metaData->resolutionInBits = 16;
        metaData->bytesPerSample = 2;
        metaData->binToVoltFactor = span / 65535;
        metaData->binToVoltConstant = low;
        metaData->binToPhysicalFactor = span / 65535 * factor;
        metaData->binToPhysicalConstant = low * factor + constant;
        metaData->voltToPhysicalFactor = factor;
        metaData->voltToPhysicalConstant = constant;
    }
    pthread_mutex_unlock(&lock);
    return err;
}

enum { D_VOLT, D_RAW, D_MINMAX, D_RAWMINMAX };

/* Reads samples [start, start + length) of a block; only samples already recorded can be read. */
static int read_data(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber,
                     unsigned long long start, unsigned long long length, int resultLength, int kind, void *data)
{
    Recorder *r = NULL;
    Board *b = NULL;
    Input *in = NULL;
    int err = get_input(deviceIndex, boardAddress, inputNumber, &r, &b, &in);
    if (!err)
        err = get_block(deviceIndex, boardAddress, blockNumber, measurementNumber, &r, &b);
    if (err)
        return err;
    const Block *k = &b->blocks[blockNumber];
    long long available = k->length;
    if (k->start + available > b->recorded)
        available = b->recorded - k->start;
    int minmax = kind == D_MINMAX || kind == D_RAWMINMAX;
    if (!data || !input_active(in) || start + length > (unsigned long long)(available > 0 ? available : 0) || (minmax && (resultLength < 2 || (unsigned long long)resultLength / 2 > length)))
        return E_INVALID_OPERATION;
    if (!minmax) {
        for (unsigned long long i = 0; i < length; i++) {
            int raw = to_raw(in, signal_at(b, boardAddress, inputNumber, k->start + (long long)(start + i)));
            if (kind == D_RAW)
                ((int *)data)[i] = raw;
            else
                ((double *)data)[i] = raw_to_volt(in, raw);
        }
        return E_NOERROR;
    }
    int pairs = resultLength / 2;
    for (int p = 0; p < pairs; p++) {
        unsigned long long from = start + length * (unsigned long long)p / (unsigned long long)pairs;
        unsigned long long to = start + length * (unsigned long long)(p + 1) / (unsigned long long)pairs;
        int lo = 65535, hi = 0;
        for (unsigned long long i = from; i < to; i++) {
            int raw = to_raw(in, signal_at(b, boardAddress, inputNumber, k->start + (long long)i));
            lo = raw < lo ? raw : lo;
            hi = raw > hi ? raw : hi;
        }
        if (kind == D_RAWMINMAX) {
            ((int *)data)[2 * p] = lo;
            ((int *)data)[2 * p + 1] = hi;
        } else {
            ((double *)data)[2 * p] = raw_to_volt(in, lo);
            ((double *)data)[2 * p + 1] = raw_to_volt(in, hi);
        }
    }
    return E_NOERROR;
}

int TPC_GetData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber,
                unsigned long long dataStart, int dataLength, double *data)
{
    pthread_mutex_lock(&lock);
    int err = dataLength < 0 ? E_INVALID_OPERATION
            : read_data(deviceIndex, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, (unsigned long long)dataLength, 0, D_VOLT, data);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetRawData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber,
                   unsigned long long dataStart, int dataLength, int *data)
{
    pthread_mutex_lock(&lock);
    int err = dataLength < 0 ? E_INVALID_OPERATION
            : read_data(deviceIndex, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, (unsigned long long)dataLength, 0, D_RAW, data);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber,
                      unsigned long long dataStart, unsigned long long dataLength, int resultLength, double *data)
{
    pthread_mutex_lock(&lock);
    int err = read_data(deviceIndex, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength, D_MINMAX, data);
    pthread_mutex_unlock(&lock);
    return err;
}

int TPC_GetRawMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber,
                         unsigned long long dataStart, unsigned long long dataLength, int resultLength, int *data)
{
    pthread_mutex_lock(&lock);
    int err = read_data(deviceIndex, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength, D_RAWMINMAX, data);
    pthread_mutex_unlock(&lock);
    return err;
}

/* Deferred requests are queued in the device's system and filled by TPC_ProcessDeferredDataRequestsSystem. */
static int defer(int deviceIndex, int board, int input, int block, unsigned long long start, unsigned long long length,
                 int resultLength, int raw, int minmax, void *data, int *err)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(deviceIndex - deviceIndex % SYSTEM_STEP);
    Recorder *r = NULL;
    int result = !data || !err ? E_INVALID_OPERATION : get_device(deviceIndex, &r);
    if (!result) {
        if (s->nreq == s->capReq) {
            s->capReq = s->capReq ? 2 * s->capReq : 16;
            s->req = realloc(s->req, (size_t)s->capReq * sizeof(Deferred));
        }
        Deferred d = { raw, minmax, deviceIndex, board, input, block, resultLength, start, length, data, err };
        s->req[s->nreq++] = d;
        *err = E_DID_NOT_RUN;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int TPC_DeferredGetData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, unsigned long long dataStart,
                        int dataLength, double *data, int *error)
{
    return dataLength < 0 ? E_INVALID_OPERATION : defer(deviceIndex, boardAddress, inputNumber, blockNumber, dataStart, (unsigned long long)dataLength, 0, 0, 0, data, error);
}

int TPC_DeferredGetRawData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, unsigned long long dataStart,
                           int dataLength, int *data, int *error)
{
    return dataLength < 0 ? E_INVALID_OPERATION : defer(deviceIndex, boardAddress, inputNumber, blockNumber, dataStart, (unsigned long long)dataLength, 0, 1, 0, data, error);
}

int TPC_DeferredGetMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, unsigned long long dataStart,
                              unsigned long long dataLength, int resultLength, double *data, int *error)
{
    return defer(deviceIndex, boardAddress, inputNumber, blockNumber, dataStart, dataLength, resultLength, 0, 1, data, error);
}

int TPC_DeferredGetRawMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, unsigned long long dataStart,
                                 unsigned long long dataLength, int resultLength, int *data, int *error)
{
    return defer(deviceIndex, boardAddress, inputNumber, blockNumber, dataStart, dataLength, resultLength, 1, 1, data, error);
}

int TPC_ProcessDeferredDataRequestsSystem(int systemId, int measurementNumber)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    for (int i = 0; s && i < s->nreq; i++) {
        Deferred *d = &s->req[i];
        int kind = d->minmax ? (d->raw ? D_RAWMINMAX : D_MINMAX) : (d->raw ? D_RAW : D_VOLT);
        *d->err = read_data(d->dev, d->board, d->input, d->block, measurementNumber, d->start, d->length, d->resultLength, kind, d->data);
    }
    if (s)
        s->nreq = 0;
    pthread_mutex_unlock(&lock);
    return s ? E_NOERROR : E_NOT_INITIALIZED;
}

int TPC_CancelDeferredDataRequestsSystem(int systemId)
{
    pthread_mutex_lock(&lock);
    System *s = get_system(systemId);
    if (s)
        s->nreq = 0;
    pthread_mutex_unlock(&lock);
    return s ? E_NOERROR : E_NOT_INITIALIZED;
}
