/* Stand-in for libgalrito.so, the native logging library called through SharedLibrary.Droid.CslLibrary:
   keeps records in a file under the app's working directory, extracts them as JSON and uploads them
   through the app's callback. */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>

#define EXPORT __attribute__((visibility("default")))
#define DEFAULT_UPLOAD_URL "http://127.0.0.1:5080/csl/upload"

typedef char *(*cb_t)(const char *path, const char *method, const char *contentType, const char *data);
typedef struct { char *p; size_t n, cap; } sb;
enum { DEV_ID, DEV_MODEL, DEV_NAME, DEV_MAN, OS_NAME, OS_VER, OS_LOC, APP_NAME, APP_VER, NINFO };
typedef struct {
    pthread_mutex_t mu;
    cb_t cb;
    char *info[NINFO], *spn, *ext, *pk, *path;
    int max_level, verbose, uploading;
    long seq;
    char **recs;
    size_t n, cap;
} engine;

static char *sdup(const char *s) { return strdup(s ? s : ""); }

static void sb_put(sb *b, const char *s, size_t k) {
    if (b->n + k + 1 > b->cap) { b->cap = (b->n + k + 1) * 2; b->p = realloc(b->p, b->cap); }
    memcpy(b->p + b->n, s, k);
    b->n += k;
    b->p[b->n] = 0;
}
static void sb_add(sb *b, const char *s) { sb_put(b, s, strlen(s)); }
static void sb_fmt(sb *b, const char *fmt, ...) {
    char t[256]; va_list a;
    va_start(a, fmt); vsnprintf(t, sizeof t, fmt, a); va_end(a);
    sb_add(b, t);
}
static void sb_js(sb *b, const char *s) {
    sb_add(b, "\"");
    for (s = s ? s : ""; *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') { char t[2] = {'\\', c}; sb_put(b, t, 2); }
        else if (c == '\n') sb_add(b, "\\n");
        else if (c == '\r') sb_add(b, "\\r");
        else if (c == '\t') sb_add(b, "\\t");
        else if (c < 0x20) sb_fmt(b, "\\u%04x", c);
        else sb_put(b, (const char *)&c, 1);
    }
    sb_add(b, "\"");
}
static void sb_kv(sb *b, const char *k, const char *v) { sb_fmt(b, ",\"%s\":", k); sb_js(b, v); }

static void push(engine *e, char *rec) {
    if (e->n == e->cap) { e->cap = e->cap ? e->cap * 2 : 64; e->recs = realloc(e->recs, e->cap * sizeof *e->recs); }
    e->recs[e->n++] = rec;
}

/* Appends one record {seq, ts, kind, event, <extra>, user} to memory and to the file; takes extra's buffer. */
static void add(engine *e, const char *kind, const char *event, sb *extra) {
    struct timeval tv; sb r = {0};
    gettimeofday(&tv, NULL);
    pthread_mutex_lock(&e->mu);
    sb_fmt(&r, "{\"seq\":%ld,\"ts\":%lld,\"kind\":\"%s\",\"event\":\"%s\"", e->seq++,
           (long long)tv.tv_sec * 1000 + tv.tv_usec / 1000, kind, event);
    if (extra && extra->p) sb_add(&r, extra->p);
    sb_add(&r, ",\"user\":{\"spn\":"); sb_js(&r, e->spn);
    sb_add(&r, ",\"ext\":"); sb_js(&r, e->ext);
    sb_add(&r, ",\"pk\":"); sb_js(&r, e->pk);
    sb_add(&r, "}}");
    push(e, r.p);
    FILE *f = fopen(e->path, "a");
    if (f) { fprintf(f, "%s\n", r.p); fclose(f); }
    pthread_mutex_unlock(&e->mu);
    if (extra) free(extra->p);
}

static void ev(void *h, const char *kind, const char *event) { if (h) add(h, kind, event, NULL); }

/* The whole log as JSON with the first n records; caller holds the lock. */
static char *build(engine *e, size_t n) {
    static const char *keys[] = {"id", "model", "name", "manufacturer", "os", "osVersion", "locale"};
    sb b = {0};
    sb_add(&b, "{\"device\":{");
    for (int i = 0; i <= OS_LOC; i++) { sb_fmt(&b, "%s\"%s\":", i ? "," : "", keys[i]); sb_js(&b, e->info[i]); }
    sb_add(&b, "},\"app\":{\"name\":"); sb_js(&b, e->info[APP_NAME]);
    sb_add(&b, ",\"version\":"); sb_js(&b, e->info[APP_VER]);
    sb_add(&b, "},\"user\":{\"spn\":"); sb_js(&b, e->spn);
    sb_add(&b, ",\"ext\":"); sb_js(&b, e->ext);
    sb_add(&b, ",\"pk\":"); sb_js(&b, e->pk);
    sb_add(&b, "},\"records\":[");
    for (size_t i = 0; i < n; i++) { if (i) sb_add(&b, ","); sb_add(&b, e->recs[i]); }
    sb_add(&b, "]}");
    return b.p;
}

EXPORT void *SharpCslInitialize(cb_t cb, const char *devID, const char *devModel, const char *devName,
                                const char *devManufacturer, const char *osName, const char *osVersion,
                                const char *osLocale, const char *appName, const char *appVersion,
                                const char *workingDirectory) {
    const char *in[NINFO] = {devID, devModel, devName, devManufacturer, osName, osVersion, osLocale, appName, appVersion};
    engine *e = calloc(1, sizeof *e);
    pthread_mutex_init(&e->mu, NULL);
    e->cb = cb;
    for (int i = 0; i < NINFO; i++) e->info[i] = sdup(in[i]);
    e->spn = sdup(NULL); e->ext = sdup(NULL); e->pk = sdup(NULL);
    e->max_level = 2;
    const char *wd = workingDirectory && *workingDirectory ? workingDirectory : ".";
    e->path = malloc(strlen(wd) + 32);
    sprintf(e->path, "%s/galrito-records.jsonl", wd);
    FILE *f = fopen(e->path, "r");
    if (f) {
        char *line = NULL; size_t cap = 0; ssize_t k; long s;
        while ((k = getline(&line, &cap, f)) > 0) {
            while (k && (line[k - 1] == '\n' || line[k - 1] == '\r')) line[--k] = 0;
            if (!k) continue;
            if (sscanf(line, "{\"seq\":%ld", &s) == 1 && s >= e->seq) e->seq = s + 1;
            push(e, strdup(line));
        }
        free(line);
        fclose(f);
    }
    return e;
}

EXPORT void SharpCslDispose(void *h) {
    engine *e = h;
    if (!e) return;
    for (size_t i = 0; i < e->n; i++) free(e->recs[i]);
    for (int i = 0; i < NINFO; i++) free(e->info[i]);
    free(e->recs); free(e->spn); free(e->ext); free(e->pk); free(e->path);
    pthread_mutex_destroy(&e->mu);
    free(e);
}

EXPORT char *SharpCslExtractAllLogs(void *h) {
    engine *e = h;
    if (!e) return strdup("{\"records\":[]}");
    pthread_mutex_lock(&e->mu);
    char *s = build(e, e->n);
    pthread_mutex_unlock(&e->mu);
    return s;
}

static void set_user(engine *e, char **field, const char *v) {
    if (!e) return;
    pthread_mutex_lock(&e->mu);
    free(*field); *field = sdup(v);
    pthread_mutex_unlock(&e->mu);
}
EXPORT void SharpCslSetUserSpn(void *h, const char *v) { if (h) set_user(h, &((engine *)h)->spn, v); }
EXPORT void SharpCslSetUserExt(void *h, const char *v) { if (h) set_user(h, &((engine *)h)->ext, v); }
EXPORT void SharpCslSetUserPk(void *h, const char *v) { if (h) set_user(h, &((engine *)h)->pk, v); }

static int clamp(int l) { return l < 0 ? 0 : l > 2 ? 2 : l; }
EXPORT void SharpCslSetDebugLogMaxLevel(void *h, int32_t level) { if (h) ((engine *)h)->max_level = clamp(level); }
EXPORT void SharpCslSetVerboseOutput(void *h, int32_t enabled) { if (h) ((engine *)h)->verbose = enabled != 0; }

/* Sends the pending records through the callback; they are dropped only when the reply is a success. */
EXPORT void SharpCslWillUpload(void *h) {
    engine *e = h;
    if (!e) return;
    pthread_mutex_lock(&e->mu);
    if (e->uploading || !e->n || !e->cb) { pthread_mutex_unlock(&e->mu); return; }
    e->uploading = 1;
    size_t n = e->n;
    char *json = build(e, n);
    pthread_mutex_unlock(&e->mu);

    const char *url = getenv("QUANOBEX_LOG_UPLOAD_URL");
    char *reply = e->cb(url && *url ? url : DEFAULT_UPLOAD_URL, "POST", "application/json", json);
    int ok = reply && *reply && !strstr(reply, "\"status\":-1") && !strstr(reply, "\"error\"");
    free(reply);
    free(json);

    pthread_mutex_lock(&e->mu);
    if (ok) {
        for (size_t i = 0; i < n; i++) free(e->recs[i]);
        memmove(e->recs, e->recs + n, (e->n - n) * sizeof *e->recs);
        e->n -= n;
        FILE *f = fopen(e->path, "w");
        if (f) { for (size_t i = 0; i < e->n; i++) fprintf(f, "%s\n", e->recs[i]); fclose(f); }
    }
    e->uploading = 0;
    pthread_mutex_unlock(&e->mu);
}

EXPORT void SharpCslLogSystemAppStart(void *h) { ev(h, "system", "app_start"); }
EXPORT void SharpCslLogSystemAppActive(void *h) { ev(h, "system", "app_active"); }
EXPORT void SharpCslLogSystemAppInactive(void *h) { ev(h, "system", "app_inactive"); }
EXPORT void SharpCslLogSystemAppBG(void *h) { ev(h, "system", "app_bg"); }
EXPORT void SharpCslLogSystemAppFG(void *h) { ev(h, "system", "app_fg"); }
EXPORT void SharpCslLogSystemAppStop(void *h) { ev(h, "system", "app_stop"); }
EXPORT void SharpCslLogSystemLowMemory(void *h) { ev(h, "system", "low_memory"); }

EXPORT void SharpCslLogSystemAppBundleSize(void *h, uint64_t size) {
    if (!h) return;
    sb x = {0};
    sb_fmt(&x, ",\"size\":%llu", (unsigned long long)size);
    add(h, "system", "bundle_size", &x);
}

EXPORT void SharpCslLogSystemEnvironment(void *h, int32_t battery, int32_t lowPower, const char *carrier,
                                         int32_t network, int32_t notif) {
    if (!h) return;
    sb x = {0};
    sb_fmt(&x, ",\"battery\":%d,\"low_power\":%s", battery, lowPower ? "true" : "false");
    sb_kv(&x, "carrier", carrier);
    sb_fmt(&x, ",\"network_state\":%d,\"notification_permissions\":%d", network, notif);
    add(h, "system", "environment", &x);
}

/* Runtime records are kept only at the highest level; their content only with verbose output. */
static void web(engine *e, const char *event, const char *url, const char *method, const char *data) {
    if (!e || e->max_level < 2) return;
    sb x = {0};
    sb_kv(&x, "url", url);
    if (method) sb_kv(&x, "method", method);
    if (e->verbose) sb_kv(&x, "data", data);
    add(e, "runtime", event, &x);
}
EXPORT void SharpCslLogRuntimeWebRequest(void *h, const char *url, const char *method, const char *data) {
    web(h, "web_request", url, method ? method : "", data);
}
EXPORT void SharpCslLogRuntimeWebResponse(void *h, const char *url, const char *data) {
    web(h, "web_response", url, NULL, data);
}

EXPORT void SharpCslLogDebugMessage(void *h, int32_t lvl, const char *tag, const char *file, uint64_t line, const char *msg) {
    engine *e = h;
    if (!e || clamp(lvl) > e->max_level) return;
    sb x = {0};
    sb_fmt(&x, ",\"level\":%d", clamp(lvl));
    sb_kv(&x, "tag", tag);
    sb_kv(&x, "file", file);
    sb_fmt(&x, ",\"line\":%llu", (unsigned long long)line);
    sb_kv(&x, "msg", msg);
    add(e, "debug", "message", &x);
}

static void ui(void *h, const char *event, const char *k1, const char *v1, const char *k2, const char *v2) {
    if (!h) return;
    sb x = {0};
    sb_kv(&x, k1, v1);
    if (k2) sb_kv(&x, k2, v2);
    add(h, "ui", event, &x);
}
EXPORT void SharpCslLogUIScreen(void *h, const char *screen) { ui(h, "screen", "screen", screen, NULL, NULL); }
EXPORT void SharpCslLogUIAlert(void *h, const char *msg) { ui(h, "alert", "message", msg, NULL, NULL); }
EXPORT void SharpCslLogUILocalNotification(void *h, const char *msg) { ui(h, "local_notification", "message", msg, NULL, NULL); }
EXPORT void SharpCslLogUITap(void *h, const char *control, const char *screen) { ui(h, "tap", "control", control, "screen", screen); }
