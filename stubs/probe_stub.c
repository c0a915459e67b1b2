/*
 * Stand-in for the ultrasound probe and the Windows calls that reach it: setupapi.dll (SetupDi*),
 * kernel32.dll (CreateFile) and winusb.dll (WinUsb_*), as LanvoVex declares them
 * (LanvoVex/src/LanvoVex_2023.cs, UsbAccess/WinUsbDevice.cs). Built as libprobe_stub.so and
 * mapped for Mono by <dllmap> in LanvoVex.dll.config.
 *
 * Simulates one attached probe: ID 0x0100 (linear 7.5 MHz, 127 elements, pitch 0.31 mm: the 39 mm that
 * the program's graphics give a 127-line probe) with its EEPROM record, serial "SIM00001", FPGA version
 * 2.02; vendor requests 0xD7 EEPROM, 0xD8 FPGA, 0xD9 FIFO reset, 0xDA button, 0xDB AFE, 0xDC I2C;
 * bulk frames (B, RF, CFM) computed from a small phantom (x = lateral mm from the array centre, z = depth mm):
 *   speckled tissue everywhere; point reflectors at (-10,10), (0,15), (10,35);
 *   a dark round region (a vessel, radius 4) at (2,25), with flow toward the probe in CFM mode.
 * B/RF echoes follow the receive and transmit registers (log scale, 5 grey steps per dB): gain in
 * dB = 0.2 x (digital gain 0x300 + TGC start 0x301 + the TGC increments 0x308..0x30F, increment s
 * ramping by twice its value over samples 128 s..128 s + 127 of the 1024-sample line); the tissue
 * and reflector echoes (not the vessel's noise floor) move by 20 log(HV data 0x601 / 153), 153 being
 * the probe's own 60 V the program sends at start. All zero gains and 153 give the image as before.
 *
 * Test hooks (call with [DllImport("libprobe_stub.so")] from a test, or through the mapped name):
 *   void simprobe_set_button(int pressed)   press (1) / release (0) the probe's hardware button
 *   void simprobe_set_present(int present)  plug (1) / unplug (0) the simulated probe
 *   int  simprobe_is_present(void)          used by the WMI stand-in (stubs/System.Management)
 *   int  simprobe_get_register(int addr)    last byte written to the FPGA register addr
 * At load, SIMPROBE_BUTTON=1 starts with the button pressed and SIMPROBE_ABSENT=1 with no probe.
 * SIMPROBE_HR=1, read each time the program opens the probe (reads the FPGA version), presents an HR
 * board: FPGA 3.00.10 (HR, 127-line doubler, trapezoid), the probe record in its HR layout, and the
 * sequencer registers at the HR addresses (PRF 5, lines 7, centre lines 8); in trapezoid mode the
 * side lines around the centre block fan out in 0.5-degree steps from its edges.
 */
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { int32_t cbSize; GUID guid; int32_t flags; void *reserved; } IFACE_DATA;
typedef struct { uint8_t type, request; uint16_t value, index, length; } SETUP;
typedef struct { uint8_t len, dtype, num, alt, neps, cls, sub, proto, str; } IFACE_DESC;
typedef struct { int32_t type; uint8_t id; uint16_t maxpkt; uint8_t interval; } PIPE_INFO;

static const GUID probe_guid = {0xC3E9D6C8, 0x5FAA, 0x454E, {0x89, 0xDF, 0x99, 0x7D, 0x67, 0x33, 0x4B, 0x0A}};
static const char dev_path[] = "\\\\?\\usb#vid_1921&pid_00a0#sim00001#{c3e9d6c8-5faa-454e-89df-997d67334b0a}";
#define DEV_HANDLE ((void *)(intptr_t)0x5EED0001) /* no fd Mono owns: its SafeFileHandle close ignores it */
#define USB_HANDLE ((void *)(intptr_t)0x5EED0002)
#define PIPE_BULK_IN 0x86
#define PIPE_INT_IN 0x81
#define ELEMENTS 127
#define CFM_LINES 63
#define CFM_PACKET 4

static pthread_mutex_t mtx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cond = PTHREAD_COND_INITIALIZER;
static int present = 1, button_pressed = 0, abort_gen = 0;
static uint8_t eeprom[32768];
static uint8_t reg[0x10000]; /* FPGA write space */
static int hr; /* SIMPROBE_HR=1 at the last probe opening */
static unsigned frame_no;
static double next_frame;
static double flow_turn = 0.125; /* phase step between CFM pulses at the vessel centre, in turns */

static void put32(int at, int32_t v) { memcpy(eeprom + at, &v, 4); }
static void putf(int at, float v) { memcpy(eeprom + at, &v, 4); }
static void put16(int at, int16_t v) { memcpy(eeprom + at, &v, 2); }
static float getf(int at) { float v; memcpy(&v, eeprom + at, 4); return v; }
static int32_t get32(int at) { int32_t v; memcpy(&v, eeprom + at, 4); return v; }

/* the probe record's tail after iHighVoltageCfm: StructSaveProbe, or StructSaveProbeHR_3 on an HR board */
static void set_board(void)
{
    const char *e = getenv("SIMPROBE_HR");
    int r = 18432;
    hr = e && *e == '1';
    memset(eeprom + r + 96, 0, 40);
    if (!hr) {
        eeprom[r + 96] = 0; eeprom[r + 97] = 15; eeprom[r + 98] = 20; eeprom[r + 99] = 8;
        eeprom[r + 100] = 1; eeprom[r + 101] = 0; eeprom[r + 102] = 9;
        put32(r + 104, 10); put32(r + 108, 80); put16(r + 112, 30); put16(r + 114, 20);
        put32(r + 116, 80); put16(r + 120, 40); put16(r + 122, 30);
        return;
    }
    eeprom[r + 96] = 8; eeprom[r + 97] = 0; eeprom[r + 98] = 15;    /* analog TGC inc, start, end */
    eeprom[r + 99] = 0; eeprom[r + 102] = 9; eeprom[r + 103] = 2; eeprom[r + 104] = 3; /* AFE */
    put32(r + 108, 10); put32(r + 112, 80); put16(r + 116, 30); put16(r + 118, 20);
    put32(r + 120, 80); put16(r + 124, 40); put16(r + 126, 30);
    eeprom[r + 128] = 33; put16(r + 130, 40); put16(r + 132, 30);  /* phased-array lines, quad rates */
}

__attribute__((constructor)) static void init(void)
{
    const char *e = getenv("SIMPROBE_BUTTON");
    button_pressed = e && *e == '1';
    e = getenv("SIMPROBE_ABSENT");
    present = !(e && *e == '1');
    memset(eeprom, 0xFF, sizeof eeprom);
    eeprom[16384] = 0x00; eeprom[16385] = 0x01;            /* probe ID 0x0100, LSB first */
    eeprom[16511] = 8; memcpy(eeprom + 16512, "SIM00001", 8); /* serial: [len][ASCII] */
    eeprom[16640] = 0; eeprom[16767] = 0; eeprom[16896] = 0; /* OEM, filter, 3D ids: empty */
    int r = 18432;                                          /* probe record (StructSaveProbe; set_board) */
    memset(eeprom + r, 0, 124);
    put32(r + 0, 0x0100); putf(r + 4, 0); putf(r + 8, 0); putf(r + 12, 0.00003f); putf(r + 16, 0.00031f);
    putf(r + 20, 1.0f); putf(r + 24, 0.5f); put32(r + 28, 2); putf(r + 32, 1.0f);
    put32(r + 36, 7500000); put32(r + 40, 6000000); put32(r + 44, 5000000);
    put32(r + 48, 1); put32(r + 52, 3); put32(r + 56, 15); put32(r + 60, 25); put32(r + 64, 45);
    put32(r + 68, 1); put32(r + 72, 2); put32(r + 76, 3); eeprom[r + 80] = 1;
    put32(r + 84, 10); put32(r + 88, 60); put32(r + 92, 30);
    set_board();
    reg[0x104] = 1;  /* Rx frequency class: normal */
    reg[0x500] = 73; /* sampler step: 60 mm over 1024 samples */
    reg[6] = 122;    /* SeqPrf: 15 frames/s at 127 lines */
    reg[0x601] = 153; /* high voltage: the probe's own 60 V, as the program sends it */
}

void simprobe_set_button(int pressed) { button_pressed = pressed != 0; }
int simprobe_is_present(void) { return present; }
int simprobe_get_register(int addr) { return addr >= 0 && addr < (int)sizeof reg ? reg[addr] : -1; }
static int wake_reads(void)
{
    pthread_mutex_lock(&mtx);
    abort_gen++;
    pthread_cond_broadcast(&cond);
    pthread_mutex_unlock(&mtx);
    return 1;
}
void simprobe_set_present(int p)
{
    present = p != 0;
    wake_reads();
}

/* ---- setupapi.dll ---- */
void *SetupDiGetClassDevs(GUID *g, void *enumerator, void *hwnd, int flags)
{
    return (void *)&probe_guid;
}
int SetupDiEnumDeviceInterfaces(void *set, void *info, GUID *g, int index, IFACE_DATA *d)
{
    if (!present || index != 0 || memcmp(g, &probe_guid, sizeof(GUID)) != 0)
        return 0;
    d->guid = probe_guid;
    d->flags = 1;
    return 1;
}
int SetupDiGetDeviceInterfaceDetail(void *set, IFACE_DATA *d, uint8_t *detail, int size, int *required, void *info)
{
    int need = 4 + (int)sizeof dev_path;
    if (required)
        *required = need;
    if (!detail || size < need)
        return 0;
    memcpy(detail + 4, dev_path, sizeof dev_path); /* read back at offset 4 as a narrow string */
    return 1;
}
int SetupDiDestroyDeviceInfoList(void *set) { return 1; }

/* ---- kernel32.dll ---- */
void *CreateFile(const char *path, uint32_t access, int share, void *sa, int disp, int flags, int tmpl)
{
    if (!present || !path || strcasecmp(path, dev_path) != 0)
        return (void *)(intptr_t)-1;
    return DEV_HANDLE;
}

/* ---- winusb.dll ---- */
int WinUsb_Initialize(void *dev, void **usb)
{
    if (dev != DEV_HANDLE || !present)
        return 0;
    *usb = USB_HANDLE;
    return 1;
}
int WinUsb_Free(void *usb) { return 1; }
int WinUsb_QueryInterfaceSettings(void *usb, uint8_t alt, IFACE_DESC *d)
{
    if (alt != 0)
        return 0;
    IFACE_DESC v = {9, 4, 0, 0, 2, 0xFF, 0, 0, 0};
    *d = v;
    return 1;
}
int WinUsb_QueryPipe(void *usb, uint8_t alt, uint8_t index, PIPE_INFO *p)
{
    if (index > 1)
        return 0;
    p->type = index == 0 ? 2 : 3; /* bulk, interrupt */
    p->id = index == 0 ? PIPE_BULK_IN : PIPE_INT_IN;
    p->maxpkt = index == 0 ? 512 : 64;
    p->interval = index == 0 ? 0 : 1;
    return 1;
}
int WinUsb_SetPipePolicy(void *usb, uint8_t pipe, uint32_t type, uint32_t len, void *value) { return 1; }
int WinUsb_AbortPipe(void *usb, uint8_t pipe) { return wake_reads(); }
int WinUsb_FlushPipe(void *usb, uint8_t pipe) { return 1; }
int WinUsb_ResetPipe(void *usb, uint8_t pipe) { return 1; }

int WinUsb_ControlTransfer(void *usb, SETUP s, uint8_t *buf, uint32_t len, uint32_t *done, void *ovl)
{
    int in = (s.type & 0x80) != 0;
    if (!present)
        return 0;
    if (len && !buf)
        return 0;
    switch (s.request) {
    case 0xD7: /* EEPROM */
        if ((uint32_t)s.value + len > sizeof eeprom)
            return 0;
        if (in)
            memcpy(buf, eeprom + s.value, len);
        else
            memcpy(eeprom + s.value, buf, len);
        break;
    case 0xD8: /* FPGA: version registers 0..2 to read, a separate space to write */
        if (in) {
            static const uint8_t version[2][3] = {{0x02, 0x00, 0x20}, {0x00, 0x10, 0x30}}; /* "2.02", "3.00.10" */
            if (s.value == 0)
                set_board();
            for (uint32_t i = 0; i < len; i++)
                buf[i] = s.value + i < 3 ? version[hr][s.value + i] : 0;
        } else {
            pthread_mutex_lock(&mtx);
            if ((uint32_t)s.value + len <= sizeof reg)
                memcpy(reg + s.value, buf, len);
            pthread_cond_broadcast(&cond); /* acquisition mode may have changed */
            pthread_mutex_unlock(&mtx);
        }
        break;
    case 0xDA: /* hardware button: bit0 1 = released, 0 = pressed */
        if (in && len)
            buf[0] = button_pressed ? 0 : 1;
        break;
    case 0xD9: /* FIFO reset */
    case 0xDB: /* AFE */
    case 0xDC: /* OEM I2C */
        if (in && len)
            memset(buf, 0, len);
        break;
    default:
        return 0;
    }
    if (done)
        *done = len;
    return 1;
}

/* ---- echo simulation ---- */
static uint32_t hash(uint32_t a, uint32_t b)
{
    uint32_t h = a * 0x9E3779B1u ^ (b + 0x7F4A7C15u) * 0x85EBCA77u;
    h ^= h >> 15; h *= 0x2C1B3C6Du; h ^= h >> 12; h *= 0x297A2D39u; h ^= h >> 15;
    return h;
}
static uint32_t rng;
static double noise(void) /* uniform 0..1, changes from frame to frame */
{
    rng = rng * 1664525u + 1013904223u;
    return (rng >> 8) / 16777216.0;
}
static const double reflectors[3][2] = {{-10, 10}, {0, 15}, {10, 35}};
static const double vessel_x = 2, vessel_z = 25, vessel_r = 4;

static double line_x(double line, int lines) /* lateral mm of an acquired line */
{
    double pitch_mm = getf(18432 + 16) * 1000.0;
    return lines > 1 ? (line / (lines - 1) - 0.5) * (ELEMENTS - 1) * pitch_mm : 0;
}
/* the point at range r (mm) on a B-mode line: on an HR board with more lines than its centre block
 * (trapezoid), the side lines fan out in 0.5-degree steps from one line spacing past the block */
static void beam(int line, int lines, double r, double *x, double *z)
{
    double pitch_mm = getf(18432 + 16) * 1000.0, half = reg[8] / 2.0;
    int side = (lines - reg[8] - 1) / 2, c = line - side;
    *x = line_x(line, lines);
    *z = r;
    if (!hr || side <= 0)
        return;
    double t = (c < 0 ? c : c > reg[8] ? c - reg[8] : 0) * 0.5 * M_PI / 180;
    *x = (c < 0 ? 1 - half : c > reg[8] ? half + 1 : c - half) * pitch_mm + r * sin(t);
    *z = r * cos(t);
}
static double sample_mm(void) /* depth per B-mode sample */
{
    double dz = 1540.0 * reg[0x500] / (120e6 * 16) * 1000.0;
    return reg[0x104] == 0 ? dz * 2 : reg[0x104] == 2 ? dz / 2 : dz;
}
static double in_vessel(double x, double z) /* 1 at the centre, 0 at the wall and outside */
{
    double r2 = ((x - vessel_x) * (x - vessel_x) + (z - vessel_z) * (z - vessel_z)) / (vessel_r * vessel_r);
    return r2 < 1 ? 1 - r2 : 0;
}
static double gain_db(double z) /* receive gain at depth z: digital gain + TGC curve, 0.2 dB per unit */
{
    double step = z / (sample_mm() * 128), g = (int8_t)reg[0x300] + (int8_t)reg[0x301];
    for (int s = 0; s < 8 && step > s; s++) /* increment s ramps over samples 128 s .. 128 s + 127 */
        g += 2 * (int8_t)reg[0x308 + s] * (step - s < 1 ? step - s : 1);
    return g * 0.2;
}
static double echo(int line, int lines, double r) /* 8-bit log-compressed amplitude, 5 steps per dB */
{
    double x, z;
    beam(line, lines, r, &x, &z);
    double tx = 100 * log10((reg[0x601] ? reg[0x601] : 1) / 153.0); /* transmit level: 20 log(V / 60 V) */
    double a = 55 + tx + 50 * (hash(line * 997 / (lines > 1 ? lines - 1 : 1), (uint32_t)(z / 0.15)) / 4294967296.0);
    if (in_vessel(x, z) > 0)
        a = 4; /* no echo: the receiver's noise floor */
    for (int i = 0; i < 3; i++)
        if (fabs(x - reflectors[i][0]) < 0.45 && fabs(z - reflectors[i][1]) < 0.4)
            a = 250 + tx;
    a += 8 * noise() - 4 + 5 * gain_db(r);
    return a < 0 ? 0 : a > 254 ? 254 : a;
}

static void fill_bmode(uint8_t *buf, int lines, uint8_t flag)
{
    double dz = sample_mm();
    for (int n = 0; n < lines; n++) {
        uint8_t *l = buf + n * 1024;
        l[0] = flag;
        for (int k = 1; k < 1023; k++)
            l[k] = (uint8_t)echo(n, lines, k * dz);
        l[1023] = 0xFF;
    }
}
static void fill_rf(uint8_t *buf, int lines, int samples, uint8_t flag)
{
    double dz = sample_mm() * 1024.0 / samples;
    for (int n = 0; n < lines; n++) {
        uint8_t *l = buf + n * samples * 2;
        for (int k = 0; k < samples; k++) {
            double a = pow(10, echo(n, lines, k * dz) / 100.0) * 40; /* undo the log compression */
            uint16_t v = (uint16_t)(32768 + (a > 32000 ? 32000 : a) * sin(k * 2.1));
            l[2 * k] = v & 0xFF;
            l[2 * k + 1] = v >> 8;
        }
        l[0] = flag;
        l[2 * samples - 2] = 0x00;
        l[2 * samples - 1] = 0x80;
    }
}
/* CFM part (352 x 2048 little-endian shorts): short 0 of every row = frame flag, short 2047 =
 * 0x8000; from row 1 on, for each of the 63 box lines and CFM_PACKET pulses, I/Q pairs of the
 * box samples (683 at low Rx frequency, else 512) spread over the box height. */
static void fill_cfm(uint8_t *cfm, int lines, uint8_t flag)
{
    int16_t *s = (int16_t *)cfm;
    int nsamp = reg[0x104] == 0 ? 683 : 512;
    double height = 2048 * 1540.0 / 60e6 * 1000 * (reg[0x104] == 0 ? 2 : reg[0x104] == 2 ? 0.5 : 1);
    double top = (reg[10] - get32(18432 + 84)) * 1540.0 * 16 / (2 * 60e6) * 1000;
    memset(cfm, 0, 352 * 4096);
    for (int row = 0; row < 352; row++) {
        s[row * 2048] = flag;
        s[row * 2048 + 2047] = (int16_t)0x8000;
    }
    int16_t *d = s + 2048;
    for (int l = 0; l < CFM_LINES; l++) {
        int bline = reg[15] + l;
        double x = line_x(bline, lines);
        for (int k = 0; k < nsamp; k++) {
            double z = top + k * height / (nsamp - 1);
            double clutter = 3000 * (hash(bline * 997 / (lines > 1 ? lines - 1 : 1), (uint32_t)(z / 0.15)) / 4294967296.0);
            double v = in_vessel(x, z), ph0 = 6.2832 * noise();
            for (int p = 0; p < CFM_PACKET; p++) {
                double ph = ph0 + 6.2832 * flow_turn * v * p;
                double blood = v > 0 ? 800 : 0;
                int16_t *iq = d + ((l * CFM_PACKET + p) * nsamp + k) * 2;
                iq[0] = (int16_t)(clutter + blood * cos(ph) + 20 * (noise() - 0.5));
                iq[1] = (int16_t)(blood * sin(ph) + 20 * (noise() - 0.5));
            }
        }
    }
}

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec * 1e-9;
}

int WinUsb_ReadPipe(void *usb, uint8_t pipe, uint8_t *buf, uint32_t len, uint32_t *done, void *ovl)
{
    *done = 0;
    pthread_mutex_lock(&mtx);
    int gen = abort_gen;
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += 1; /* PIPE_TRANSFER_TIMEOUT 1000 ms */
    while (present && reg[0] == 0 && gen == abort_gen)
        if (pthread_cond_timedwait(&cond, &mtx, &until) != 0)
            break;
    int mode = reg[0] & 3;
    if (!present || mode == 0 || gen != abort_gen || pipe != PIPE_BULK_IN) {
        pthread_mutex_unlock(&mtx);
        return 0;
    }
    if (mode == 3 && len < 352 * 4096 + 1024)
        mode = 1;
    int lines = mode == 3 ? (int)(len - 352 * 4096) / 1024 : mode == 2 ? reg[hr ? 7 : 8] + 1 : (int)len / 1024;
    if (lines < 1)
        lines = 1;
    double fps = 60e6 / (256.0 * (reg[hr ? 5 : 6] + 1) * lines);
    fps = fps < 5 ? 5 : fps > 60 ? 60 : fps;
    double t = now();
    if (next_frame < t)
        next_frame = t;
    double wait = next_frame - t;
    next_frame += 1 / fps;
    uint8_t flag = frame_no++ & 1;
    rng = hash(frame_no, 12345);
    if (mode == 1)
        fill_bmode(buf, lines, flag);
    else if (mode == 2)
        fill_rf(buf, lines, (int)len / (2 * lines), flag);
    else {
        fill_bmode(buf, lines, flag);
        fill_cfm(buf + lines * 1024, lines, flag);
    }
    pthread_mutex_unlock(&mtx);
    if (wait > 0) {
        struct timespec w = {(time_t)wait, (long)((wait - (time_t)wait) * 1e9)};
        nanosleep(&w, NULL);
    }
    *done = len;
    return 1;
}
