/*
 * Stand-in for the Windows multimedia library (winmm.dll) and the sound device behind it, for the
 * imaging control's voice recording (009 Module1.VoiceRecording.cs). It implements the MCI "waveaudio" device
 * calls the code uses: mciSendStringW, mciSendCommandW (close), mciGetDeviceIDW and
 * mciGetErrorStringW. The microphone is a WAV file (env WINMM_STUB_INPUT, PCM, read in a loop) or,
 * without one, a 440 Hz tone (11025 Hz, 8-bit mono, the waveaudio default). The loudspeaker is a WAV
 * file (env WINMM_STUB_OUTPUT, default $TMPDIR/winmm_stub_output.wav) written in real time while a
 * device plays. Time runs as on the real device: recording and playing take their length in ms.
 * Mapped for Mono by <dllmap dll="winmm.dll" target="libwinmm_stub.so"/>. Build: gcc -shared -fPIC.
 */
#include <ctype.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MCIERR_BASE 256
#define MCIERR_UNRECOGNIZED_COMMAND (MCIERR_BASE + 5)
#define MCIERR_INVALID_DEVICE_NAME (MCIERR_BASE + 7)
#define MCIERR_UNSUPPORTED_FUNCTION (MCIERR_BASE + 18)
#define MCIERR_FILE_NOT_FOUND (MCIERR_BASE + 19)
#define MCIERR_DUPLICATE_ALIAS (MCIERR_BASE + 33)
#define MCIERR_MISSING_PARAMETER (MCIERR_BASE + 161)
#define MCIERR_FILE_NOT_SAVED (MCIERR_BASE + 30)

#define MCI_CLOSE 0x0804

enum { ST_STOPPED, ST_RECORDING, ST_PLAYING, ST_PAUSED };

typedef struct {
    int used, id, state, paused_from;
    char alias[64];
    uint32_t rate, channels, bits;       /* format */
    uint8_t *data; size_t len, cap;      /* recorded or loaded samples */
    double t0, done_ms, target_ms;       /* running segment: start time, ms before it, end */
    size_t play_pos, out_bytes;          /* next sample to play; bytes written to the loudspeaker file */
    FILE *out; pthread_t thread; int has_thread, stop_thread;
} device_t;

static device_t devs[8];
static int next_id = 1;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint8_t *mic; static size_t mic_len, mic_pos; static uint32_t mic_rate = 11025, mic_ch = 1, mic_bits = 8;
static int mic_loaded;

static double now_ms(void) {
    struct timespec ts; clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000.0 + ts.tv_nsec / 1e6;
}
static size_t bytes_per_ms_x1000(device_t *d) { return (size_t)d->rate * d->channels * (d->bits / 8); }
static size_t ms_to_bytes(device_t *d, double ms) {
    size_t align = d->channels * (d->bits / 8);
    size_t b = (size_t)(ms * bytes_per_ms_x1000(d) / 1000.0);
    return b - b % align;
}
static double bytes_to_ms(device_t *d, size_t b) { return b * 1000.0 / bytes_per_ms_x1000(d); }

/* ---- WAV files ---- */
static int read_wav(const char *path, uint8_t **data, size_t *len, uint32_t *rate, uint32_t *ch, uint32_t *bits) {
    FILE *f = fopen(path, "rb"); if (!f) return 0;
    uint8_t h[12]; if (fread(h, 1, 12, f) != 12 || memcmp(h, "RIFF", 4) || memcmp(h + 8, "WAVE", 4)) { fclose(f); return 0; }
    uint8_t ck[8]; int ok = 0;
    while (fread(ck, 1, 8, f) == 8) {
        uint32_t sz = ck[4] | ck[5] << 8 | ck[6] << 16 | (uint32_t)ck[7] << 24;
        if (!memcmp(ck, "fmt ", 4)) {
            uint8_t fm[16]; if (sz < 16 || fread(fm, 1, 16, f) != 16) break;
            *ch = fm[2] | fm[3] << 8; *rate = fm[4] | fm[5] << 8 | fm[6] << 16 | (uint32_t)fm[7] << 24; *bits = fm[14] | fm[15] << 8;
            fseek(f, sz - 16 + (sz & 1), SEEK_CUR);
        } else if (!memcmp(ck, "data", 4)) {
            *data = malloc(sz ? sz : 1); *len = fread(*data, 1, sz, f); ok = 1; break;
        } else fseek(f, sz + (sz & 1), SEEK_CUR);
    }
    fclose(f); return ok;
}
static void put32(uint8_t *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static void wav_header(uint8_t *h, device_t *d, uint32_t datalen) {
    memcpy(h, "RIFF", 4); put32(h + 4, 36 + datalen); memcpy(h + 8, "WAVEfmt ", 8); put32(h + 16, 16);
    h[20] = 1; h[21] = 0; h[22] = d->channels; h[23] = 0; put32(h + 24, d->rate);
    put32(h + 28, d->rate * d->channels * (d->bits / 8)); h[32] = d->channels * (d->bits / 8); h[33] = 0;
    h[34] = d->bits; h[35] = 0; memcpy(h + 36, "data", 4); put32(h + 40, datalen);
}
static int write_wav(const char *path, device_t *d) {
    FILE *f = fopen(path, "wb"); if (!f) return 0;
    uint8_t h[44]; wav_header(h, d, (uint32_t)d->len);
    int ok = fwrite(h, 1, 44, f) == 44 && fwrite(d->data, 1, d->len, f) == d->len;
    fclose(f); return ok;
}

/* ---- the microphone ---- */
static void load_mic(void) {
    if (mic_loaded) return;
    mic_loaded = 1;
    const char *in = getenv("WINMM_STUB_INPUT");
    if (in && read_wav(in, &mic, &mic_len, &mic_rate, &mic_ch, &mic_bits) && mic_len > 0) return;
    mic_rate = 11025; mic_ch = 1; mic_bits = 8; mic_len = 11025; mic = malloc(mic_len);
    for (size_t i = 0; i < mic_len; i++) mic[i] = (uint8_t)(128 + 100 * sin(2 * M_PI * 440.0 * i / 11025.0));
}
static void append(device_t *d, const uint8_t *p, size_t n) {
    if (d->len + n > d->cap) { d->cap = (d->len + n) * 2; d->data = realloc(d->data, d->cap); }
    memcpy(d->data + d->len, p, n); d->len += n;
}
/* bring a recording up to the current time (or its end) */
static void record_until_now(device_t *d) {
    if (d->state != ST_RECORDING) return;
    double ms = d->done_ms + (now_ms() - d->t0);
    if (ms >= d->target_ms) { ms = d->target_ms; d->state = ST_STOPPED; }
    size_t want = ms_to_bytes(d, ms);
    while (d->len < want) {
        size_t n = want - d->len, avail = mic_len - mic_pos;
        if (n > avail) n = avail;
        append(d, mic + mic_pos, n); mic_pos = (mic_pos + n) % mic_len;
    }
    if (d->state == ST_STOPPED) d->done_ms = ms;
    else { d->done_ms = ms; d->t0 = now_ms(); }
}

/* ---- the loudspeaker ---- */
static void finish_output(device_t *d) {
    if (!d->out) return;
    uint8_t h[44]; wav_header(h, d, (uint32_t)d->out_bytes);
    fseek(d->out, 0, SEEK_SET); fwrite(h, 1, 44, d->out); fclose(d->out); d->out = NULL;
}
static void play_until_now(device_t *d) {
    if (d->state != ST_PLAYING) return;
    double ms = d->done_ms + (now_ms() - d->t0);
    if (ms >= d->target_ms) ms = d->target_ms;
    size_t upto = ms_to_bytes(d, ms); if (upto > d->len) upto = d->len;
    if (upto > d->play_pos) {
        if (d->out) { fwrite(d->data + d->play_pos, 1, upto - d->play_pos, d->out); fflush(d->out); d->out_bytes += upto - d->play_pos; }
        d->play_pos = upto;
    }
    d->done_ms = ms; d->t0 = now_ms();
    if (ms >= d->target_ms) { d->state = ST_STOPPED; finish_output(d); }
}
static void *player(void *arg) {
    device_t *d = arg;
    for (;;) {
        pthread_mutex_lock(&lock);
        if (d->stop_thread || !d->used) { pthread_mutex_unlock(&lock); break; }
        play_until_now(d);
        int end = d->state == ST_STOPPED;
        pthread_mutex_unlock(&lock);
        if (end) break;
        usleep(5000);
    }
    return NULL;
}
static void join_player(device_t *d) {
    if (!d->has_thread) return;
    d->stop_thread = 1;
    pthread_mutex_unlock(&lock); pthread_join(d->thread, NULL); pthread_mutex_lock(&lock);
    d->has_thread = 0; d->stop_thread = 0;
}
static void stop_device(device_t *d) {
    record_until_now(d);
    play_until_now(d);
    join_player(d);
    finish_output(d);
    d->state = ST_STOPPED;
}
static void close_device(device_t *d) {
    stop_device(d); free(d->data); memset(d, 0, sizeof *d);
}

/* ---- commands ---- */
static device_t *find(const char *alias) {
    for (int i = 0; i < 8; i++) if (devs[i].used && !strcasecmp(devs[i].alias, alias)) return &devs[i];
    return NULL;
}
static device_t *find_id(uint32_t id) {
    for (int i = 0; i < 8; i++) if (devs[i].used && devs[i].id == (int)id) return &devs[i];
    return NULL;
}
static void to_utf8(const uint16_t *w, char *out, size_t n) {
    size_t o = 0;
    for (; w && *w && o + 4 < n; w++) {
        uint16_t c = *w;
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 63); }
        else { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | (c >> 6 & 63); out[o++] = 0x80 | (c & 63); }
    }
    out[o] = 0;
}
static void reply(uint16_t *ret, uint32_t retlen, const char *s) {
    if (!ret || !retlen) return;
    uint32_t i = 0; for (; s[i] && i + 1 < retlen; i++) ret[i] = (uint8_t)s[i];
    ret[i] = 0;
}
static int tokenize(char *s, char **tok, int max) {
    int n = 0;
    while (*s && n < max) {
        while (isspace((unsigned char)*s)) s++;
        if (!*s) break;
        if (*s == '"') { tok[n++] = ++s; while (*s && *s != '"') s++; }
        else { tok[n++] = s; while (*s && !isspace((unsigned char)*s)) s++; }
        if (*s) *s++ = 0;
    }
    return n;
}
static void local_path(char *p) { for (; *p; p++) if (*p == '\\') *p = '/'; }
static const char *opt(char **tok, int n, const char *key) {
    for (int i = 2; i + 1 < n; i++) if (!strcasecmp(tok[i], key)) return tok[i + 1];
    return NULL;
}

static uint32_t command(char **tok, int n, uint16_t *ret, uint32_t retlen) {
    if (n < 2) return MCIERR_MISSING_PARAMETER;
    const char *cmd = tok[0];
    if (!strcasecmp(cmd, "open")) {
        const char *alias = opt(tok, n, "alias"); if (!alias) alias = tok[1];
        if (find(alias)) return MCIERR_DUPLICATE_ALIAS;
        device_t *d = NULL; for (int i = 0; i < 8; i++) if (!devs[i].used) { d = &devs[i]; break; }
        if (!d) return MCIERR_INVALID_DEVICE_NAME;
        memset(d, 0, sizeof *d);
        load_mic();
        d->rate = mic_rate; d->channels = mic_ch; d->bits = mic_bits;
        if (strcasecmp(tok[1], "new")) {
            char path[1024]; snprintf(path, sizeof path, "%s", tok[1]); local_path(path);
            if (!read_wav(path, &d->data, &d->len, &d->rate, &d->channels, &d->bits)) return MCIERR_FILE_NOT_FOUND;
            d->cap = d->len;
        }
        d->used = 1; d->id = next_id++; snprintf(d->alias, sizeof d->alias, "%s", alias);
        reply(ret, retlen, "1");
        return 0;
    }
    device_t *d = find(tok[1]);
    if (!d) return MCIERR_INVALID_DEVICE_NAME;
    if (!strcasecmp(cmd, "close")) { close_device(d); return 0; }
    if (!strcasecmp(cmd, "set")) return 0;  /* time format is always milliseconds */
    if (!strcasecmp(cmd, "record")) {
        stop_device(d);
        const char *from = opt(tok, n, "from"), *to = opt(tok, n, "to");
        if (from) { size_t b = ms_to_bytes(d, atof(from)); if (b < d->len) d->len = b; }
        d->done_ms = bytes_to_ms(d, d->len);
        d->target_ms = to ? atof(to) : d->done_ms + 3600000.0;
        d->t0 = now_ms(); d->state = ST_RECORDING;
        return 0;
    }
    if (!strcasecmp(cmd, "play")) {
        stop_device(d);
        const char *from = opt(tok, n, "from"), *to = opt(tok, n, "to");
        double len_ms = bytes_to_ms(d, d->len);
        d->done_ms = from ? atof(from) : 0; d->target_ms = to ? atof(to) : len_ms;
        if (d->target_ms > len_ms) d->target_ms = len_ms;
        d->play_pos = ms_to_bytes(d, d->done_ms); d->out_bytes = 0;
        char path[1024]; const char *o = getenv("WINMM_STUB_OUTPUT"), *tmp = getenv("TMPDIR");
        if (o) snprintf(path, sizeof path, "%s", o); else snprintf(path, sizeof path, "%s/winmm_stub_output.wav", tmp ? tmp : "/tmp");
        d->out = fopen(path, "wb+");
        if (d->out) { uint8_t h[44] = {0}; fwrite(h, 1, 44, d->out); }
        d->t0 = now_ms(); d->state = ST_PLAYING; d->stop_thread = 0;
        if (pthread_create(&d->thread, NULL, player, d) == 0) d->has_thread = 1;
        return 0;
    }
    if (!strcasecmp(cmd, "stop")) { stop_device(d); return 0; }
    if (!strcasecmp(cmd, "pause")) {
        record_until_now(d);
        play_until_now(d);
        if (d->state == ST_RECORDING || d->state == ST_PLAYING) { d->paused_from = d->state; d->state = ST_PAUSED; }
        return 0;
    }
    if (!strcasecmp(cmd, "resume")) {
        if (d->state == ST_PAUSED) { d->state = d->paused_from; d->t0 = now_ms(); }
        return 0;
    }
    if (!strcasecmp(cmd, "status")) {
        if (n < 3) return MCIERR_MISSING_PARAMETER;
        record_until_now(d);
        play_until_now(d);
        char buf[64];
        if (!strcasecmp(tok[2], "length")) snprintf(buf, sizeof buf, "%u", (unsigned)(bytes_to_ms(d, d->len) + 0.5));
        else return MCIERR_UNRECOGNIZED_COMMAND;
        reply(ret, retlen, buf);
        return 0;
    }
    if (!strcasecmp(cmd, "save")) {
        if (n < 3) return MCIERR_MISSING_PARAMETER;
        record_until_now(d);
        char path[1024]; snprintf(path, sizeof path, "%s", tok[2]); local_path(path);
        return write_wav(path, d) ? 0 : MCIERR_FILE_NOT_SAVED;
    }
    return MCIERR_UNRECOGNIZED_COMMAND;
}

uint32_t mciSendStringW(const uint16_t *cmd, uint16_t *ret, uint32_t retlen, void *hwnd) {
    (void)hwnd;
    char s[2048], *tok[32];
    to_utf8(cmd, s, sizeof s);
    int n = tokenize(s, tok, 32);
    if (ret && retlen) ret[0] = 0;
    pthread_mutex_lock(&lock);
    uint32_t r = command(tok, n, ret, retlen);
    pthread_mutex_unlock(&lock);
    return r;
}

/* only the messages without a parameter block (its address does not fit the 32-bit argument here) */
uint32_t mciSendCommandW(uint32_t id, uint32_t msg, uint32_t flags, uint32_t param) {
    (void)flags; (void)param;
    pthread_mutex_lock(&lock);
    uint32_t r = 0;
    device_t *d = find_id(id);
    if (!d) r = MCIERR_INVALID_DEVICE_NAME;
    else if (msg == MCI_CLOSE) close_device(d);
    else r = MCIERR_UNSUPPORTED_FUNCTION;
    pthread_mutex_unlock(&lock);
    return r;
}

uint32_t mciGetDeviceIDW(const uint16_t *alias) {
    char s[256]; to_utf8(alias, s, sizeof s);
    pthread_mutex_lock(&lock);
    device_t *d = find(s);
    uint32_t id = d ? (uint32_t)d->id : 0;
    pthread_mutex_unlock(&lock);
    return id;
}

int32_t mciGetErrorStringW(uint32_t err, uint16_t *buf, uint32_t len) {
    const char *s;
    switch (err) {
    case MCIERR_UNRECOGNIZED_COMMAND: s = "The specified command was not recognized by the driver."; break;
    case MCIERR_INVALID_DEVICE_NAME: s = "The specified device is not open or is not recognized by MCI."; break;
    case MCIERR_UNSUPPORTED_FUNCTION: s = "The MCI device driver does not support this command."; break;
    case MCIERR_FILE_NOT_FOUND: s = "The specified file cannot be found."; break;
    case MCIERR_DUPLICATE_ALIAS: s = "The specified alias is already being used in this application."; break;
    case MCIERR_MISSING_PARAMETER: s = "The specified command requires a parameter."; break;
    case MCIERR_FILE_NOT_SAVED: s = "The file was not saved."; break;
    default: return 0;
    }
    reply(buf, len, s);
    return 1;
}
