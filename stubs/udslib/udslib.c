/*
 * udslib.c - stand-in for the native udslib.dll (the CAN adapter library with the battery
 * controller and its slave units behind it). Built into libudslib.so, which Mono loads for
 * [DllImport("udslib.dll")] in 004_udscomm/src/interop/UDSWrapper.cs.
 *
 * The device answers UDS requests from a text data file of DID values per node, loaded at
 * uds_init: $UDSLIB_DATA, default udslib_data.txt beside this library. Each line is
 * "<node> <DID> <bytes>", node = host or a slave CanTpChannelId, bytes = hex tokens or
 * "quoted text"; '#' starts a comment. "adapter <type>" names the CAN adapter type (CanDeviceType)
 * that opens; uds_init fails for any other.
 * Services: 10, 11 (the dongle mode decides the run mode byte of DID 2800), 22, 27 (any key),
 * 2E (kept in memory), 2F, 31 (31 01 F0 04 DIDh DIDl has each slave read the DID; the replies come
 * through the rx callback), 34/36/37 downloads (image kept, written to $UDSLIB_DOWNLOAD if set),
 * 35/36/37 uploads from $UDSLIB_MEMORY (default udslib_memory.bin beside this library), 3E.
 * Anything else gets 7F SID NRC.
 * A session change (10) has 2E refused until 27 gives the key; a reset opens it again. The forces
 * that 2F keeps show in the status DIDs 0905 (HLSS) and 0962 (e-lock).
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <dlfcn.h>

#pragma pack(push, 1)
typedef struct { uint32_t Canid; int32_t group; } CanIf_Pdu;
typedef struct {
    uint8_t rxN, txN;
    uint32_t txPdu_Host, rxPdu_Host;
    CanIf_Pdu *rx, *tx;
} CanIf_piParam_Type;
typedef struct { uint8_t CanTpChannelId, NPduId, FcNPduId; } CanTp_Nsdu;
typedef struct {
    uint8_t host_Tp_RxNPduId, rxN, txN;
    CanTp_Nsdu *rx, *tx;
} CanTp_piParam_Type;
typedef struct {
    uint32_t CanDeviceType, EnableRxMasterCbNotify;
    CanIf_piParam_Type canif;
    CanTp_piParam_Type cantp;
} Can_piParam_Type;
typedef struct {
    uint8_t rxpduid;
    uint16_t length;
    uint8_t buffer[1024];
} App_uds_rx_buff_type;
#pragma pack(pop)

typedef void (*appRxIndication)(App_uds_rx_buff_type *);

#define HOST 0x100              /* node id of the controller; slaves use their channel id */
#define ADAPTER 0x101           /* "adapter <type>" lines: the CAN adapter types that open */
#define RUN_MODE_AT 11          /* run mode byte in DID 2800 */
#define CHUNK 512               /* data bytes per 0x36 upload reply */

typedef struct { int node; unsigned did; int len; uint8_t *data; } did_entry;
typedef struct { uint32_t addr; int len; uint8_t *data; } mem_block;

static did_entry *dids;
static int n_dids;
static mem_block *blocks;
static int n_blocks;
static int started;
static appRxIndication rx_cb;
static uint8_t host_ch, slave_ch[256];
static int n_slaves;
static int dongle_mode = 1;     /* run mode the next 11 01 enters */
static uint32_t seed;
static int seed_given;
static int write_locked;        /* 2E refused: a session change (10) without the key (27) since */
static int xfer;                /* 0 none, 0x34 download, 0x35 upload */
static uint8_t xfer_seq;
static uint8_t *up_data;
static int up_len, up_pos;

/* the file name beside this library */
static void beside_lib(char *out, size_t n, const char *name)
{
    Dl_info info;
    const char *slash = NULL;
    if (dladdr((void *)beside_lib, &info) && info.dli_fname)
        slash = strrchr(info.dli_fname, '/');
    if (slash)
        snprintf(out, n, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, name);
    else
        snprintf(out, n, "%s", name);
}

static void file_name(char *out, size_t n, const char *env, const char *name)
{
    const char *v = getenv(env);
    if (v && *v)
        snprintf(out, n, "%s", v);
    else
        beside_lib(out, n, name);
}

static did_entry *find_did(int node, unsigned did)
{
    for (int i = 0; i < n_dids; i++)
        if (dids[i].node == node && dids[i].did == did)
            return &dids[i];
    return NULL;
}

static int has_node(int node)
{
    for (int i = 0; i < n_dids; i++)
        if (dids[i].node == node)
            return 1;
    return 0;
}

static void free_dids(void)
{
    for (int i = 0; i < n_dids; i++)
        free(dids[i].data);
    free(dids);
    dids = NULL;
    n_dids = 0;
}

/* parses the bytes of one line: hex tokens and "quoted text" */
static int parse_bytes(char *p, uint8_t *out, int max)
{
    int n = 0;
    while (*p) {
        if (isspace((unsigned char)*p)) { p++; continue; }
        if (*p == '#') break;
        if (*p == '"') {
            for (p++; *p && *p != '"'; p++)
                if (n < max) out[n++] = (uint8_t)*p;
            if (*p) p++;
            continue;
        }
        for (; isxdigit((unsigned char)p[0]); p += 2) {
            if (!isxdigit((unsigned char)p[1])) return -1;
            char hex[3] = { p[0], p[1], 0 };
            if (n < max) out[n++] = (uint8_t)strtoul(hex, NULL, 16);
        }
        if (*p && !isspace((unsigned char)*p) && *p != '#') return -1;
    }
    return n;
}

static int load_data(const char *path)
{
    char line[4096], node[32];
    unsigned did;
    int pos, n, lineno = 0;
    uint8_t buf[1021];
    FILE *f = fopen(path, "r");
    if (!f) {
        fprintf(stderr, "udslib: cannot read %s\n", path);
        return -1;
    }
    free_dids();
    while (fgets(line, sizeof line, f)) {
        char *p = line + strspn(line, " \t\r\n");
        lineno++;
        if (*p == 0 || *p == '#')
            continue;
        if (sscanf(p, "%31s %x%n", node, &did, &pos) != 2 || (n = parse_bytes(p + pos, buf, sizeof buf)) < 0) {
            fprintf(stderr, "udslib: %s:%d: bad line\n", path, lineno);
            continue;
        }
        dids = realloc(dids, (n_dids + 1) * sizeof *dids);
        did_entry *e = &dids[n_dids++];
        e->node = strcmp(node, "host") == 0 ? HOST : strcmp(node, "adapter") == 0 ? ADAPTER : atoi(node);
        e->did = did & 0xFFFF;
        e->len = n;
        e->data = malloc(n ? n : 1);
        memcpy(e->data, buf, n);
    }
    fclose(f);
    return 0;
}

/* writes every downloaded block to $UDSLIB_DOWNLOAD: "AAAAAAAA <hex bytes>" a line */
static void write_download(void)
{
    const char *path = getenv("UDSLIB_DOWNLOAD");
    FILE *f;
    if (!path || !*path || !(f = fopen(path, "w")))
        return;
    for (int i = 0; i < n_blocks; i++) {
        fprintf(f, "%08X", (unsigned)blocks[i].addr);
        for (int j = 0; j < blocks[i].len; j++)
            fprintf(f, " %02X", blocks[i].data[j]);
        fputc('\n', f);
    }
    fclose(f);
}

/* reads size bytes at addr of the memory image into up_data */
static int load_upload(uint32_t addr, int size)
{
    char path[4096];
    FILE *f;
    file_name(path, sizeof path, "UDSLIB_MEMORY", "udslib_memory.bin");
    if (!(f = fopen(path, "rb")))
        return -1;
    free(up_data);
    up_data = malloc(size ? size : 1);
    up_len = fseek(f, addr, SEEK_SET) == 0 ? (int)fread(up_data, 1, size, f) : 0;
    up_pos = 0;
    fclose(f);
    return up_len == size ? 0 : -1;
}

static int neg(uint8_t *out, uint8_t sid, uint8_t nrc)
{
    out[0] = 0x7F;
    out[1] = sid;
    out[2] = nrc;
    return 3;
}

/* positive reply: SID + 0x40 and the first echo request bytes after the SID */
static int pos(uint8_t *out, const uint8_t *req, int echo)
{
    out[0] = req[0] + 0x40;
    memcpy(out + 1, req + 1, echo);
    return 1 + echo;
}

static int answer(int node, const uint8_t *req, int len, uint8_t *out);

/* 31 01 F0 04 DIDh DIDl: each slave reads the DID and answers through the rx callback */
static void relay(const uint8_t *did)
{
    App_uds_rx_buff_type rsp;
    uint8_t req[3] = { 0x22, did[0], did[1] };
    for (int i = 0; i < n_slaves && rx_cb; i++) {
        if (!has_node(slave_ch[i]))
            continue;
        memset(&rsp, 0, sizeof rsp);
        rsp.rxpduid = slave_ch[i];
        rsp.length = (uint16_t)answer(slave_ch[i], req, sizeof req, rsp.buffer);
        rx_cb(&rsp);
    }
}

static int answer(int node, const uint8_t *req, int len, uint8_t *out)
{
    uint8_t sid = req[0];
    unsigned did = len >= 3 ? (unsigned)(req[1] << 8 | req[2]) : 0;
    uint32_t addr = len >= 7 ? (uint32_t)req[3] << 24 | req[4] << 16 | req[5] << 8 | req[6] : 0;
    did_entry *e = find_did(node, did);
    int n;

    if (node != HOST && sid != 0x22 && sid != 0x2E)
        return neg(out, sid, 0x11);
    switch (sid) {
    case 0x10:                                      /* session control */
        if (len != 2) return neg(out, sid, 0x13);
        if (req[1] < 1 || req[1] > 3) return neg(out, sid, 0x12);
        write_locked = 1;
        n = pos(out, req, 1);
        memcpy(out + n, "\x00\x32\x01\xF4", 4);     /* P2 50 ms, P2* 5 s */
        return n + 4;
    case 0x11:                                      /* reset: the run mode follows */
        if (len != 2) return neg(out, sid, 0x13);
        if (req[1] == 0x01) n = dongle_mode;
        else if (req[1] == 0x60) n = 5;             /* upgrade */
        else if (req[1] == 0x61) n = 3;             /* data mode */
        else return neg(out, sid, 0x12);
        if ((e = find_did(HOST, 0x2800)) && e->len > RUN_MODE_AT)
            e->data[RUN_MODE_AT] = (uint8_t)n;
        seed_given = write_locked = 0;
        xfer = 0;
        return pos(out, req, 1);
    case 0x22:                                      /* read DID */
        if (len != 3) return neg(out, sid, 0x13);
        if (!e) return neg(out, sid, 0x31);
        n = pos(out, req, 2);
        memcpy(out + n, e->data, e->len);
        return n + e->len;
    case 0x2E:                                      /* write DID, kept in memory */
        if (len < 4) return neg(out, sid, 0x13);
        if (!e) return neg(out, sid, 0x31);
        if (write_locked) return neg(out, sid, 0x33);
        if (len - 3 > e->len) {
            e->data = realloc(e->data, len - 3);
            e->len = len - 3;
        }
        memcpy(e->data, req + 3, len - 3);
        return pos(out, req, 2);
    case 0x27:                                      /* security: odd seed, even key */
        if (len < 2) return neg(out, sid, 0x13);
        if (req[1] & 1) {
            seed = seed * 1103515245u + 12345u;
            seed_given = 1;
            n = pos(out, req, 1);
            for (int i = 0; i < 4; i++)
                out[n + i] = (uint8_t)(seed >> (24 - 8 * i));
            return n + 4;
        }
        if (!seed_given) return neg(out, sid, 0x24);
        seed_given = write_locked = 0;              /* any key is accepted */
        return pos(out, req, 1);
    case 0x2F:                                      /* I/O control: 00 release, 03 id cmd */
        if (len < 4) return neg(out, sid, 0x13);
        if (!e) return neg(out, sid, 0x31);
        if (req[3] == 0x00)
            memset(e->data, 0, e->len);
        else if (req[3] == 0x03 && len >= 6 && req[4] < e->len)
            e->data[req[4]] = req[5];
        else
            return neg(out, sid, 0x31);
        /* the status DIDs report the forces kept: command 1 close -> 2, 2 break off -> 1 */
        did_entry *s = find_did(HOST, did == 0x0918 ? 0x0905 : did == 0x0968 ? 0x0962 : 0);
        for (n = 0; s && n < e->len && n < s->len; n++)
            s->data[n] = e->data[n] == 1 ? 2 : e->data[n] == 2 ? 1 : 0;
        return pos(out, req, 3);
    case 0x31:                                      /* routines F001..F006 */
        if (len < 4) return neg(out, sid, 0x13);
        did = (unsigned)(req[2] << 8 | req[3]);
        if (req[1] < 1 || req[1] > 3) return neg(out, sid, 0x12);
        if (did < 0xF001 || did > 0xF006) return neg(out, sid, 0x31);
        n = pos(out, req, 3);
        if (req[1] == 0x03)
            out[n++] = 0x00;                        /* result: finished */
        if (req[1] == 0x01 && did == 0xF004 && len == 6)
            relay(req + 4);
        return n;
    case 0x34:                                      /* request download */
        if (len != 9 || req[2] != 0x24) return neg(out, sid, 0x13);
        blocks = realloc(blocks, (n_blocks + 1) * sizeof *blocks);
        blocks[n_blocks].addr = addr;
        blocks[n_blocks].len = 0;
        blocks[n_blocks++].data = NULL;
        xfer = 0x34;
        xfer_seq = 1;
        memcpy(out, "\x74\x20\x02\x04", 4);         /* max block 516: SID seq 512 data crc */
        return 4;
    case 0x35:                                      /* request upload */
        if (len != 9 || req[2] != 0x24) return neg(out, sid, 0x13);
        if (load_upload(addr, req[7] << 8 | req[8]) < 0) return neg(out, sid, 0x31);
        xfer = 0x35;
        xfer_seq = 1;
        memcpy(out, "\x75\x20\x02\x02", 4);         /* max block 514: SID seq 512 data */
        return 4;
    case 0x36:                                      /* transfer data */
        if (len < 2) return neg(out, sid, 0x13);
        if (!xfer || (xfer == 0x35 && up_pos >= up_len)) return neg(out, sid, 0x24);
        if (req[1] != xfer_seq) return neg(out, sid, 0x73);
        xfer_seq++;
        n = pos(out, req, 1);
        if (xfer == 0x35) {
            int k = up_len - up_pos < CHUNK ? up_len - up_pos : CHUNK;
            memcpy(out + n, up_data + up_pos, k);
            up_pos += k;
            return n + k;
        }
        if (len < 4) return neg(out, sid, 0x13);
        mem_block *b = &blocks[n_blocks - 1];       /* data, less its 2 CRC bytes */
        b->data = realloc(b->data, b->len + len - 4);
        memcpy(b->data + b->len, req + 2, len - 4);
        b->len += len - 4;
        return n;
    case 0x37:                                      /* transfer exit */
        if (len != 1) return neg(out, sid, 0x13);
        if (!xfer) return neg(out, sid, 0x24);
        if (xfer == 0x34)
            write_download();
        xfer = 0;
        return pos(out, req, 0);
    case 0x3E:                                      /* tester present */
        if (len != 2) return neg(out, sid, 0x13);
        if (req[1] != 0x00) return neg(out, sid, 0x12);
        return pos(out, req, 1);
    }
    return neg(out, sid, 0x11);
}

int uds_init(Can_piParam_Type *p, appRxIndication cb)
{
    char path[4096];
    if (!p)
        return -1;
    file_name(path, sizeof path, "UDSLIB_DATA", "udslib_data.txt");
    if (load_data(path) < 0)
        return -2;
    /* another adapter type than the data file names fails as an absent adapter does */
    if (has_node(ADAPTER) && !find_did(ADAPTER, p->CanDeviceType))
        return -3;
    /* the config's arrays are freed after the call: keep the channel ids */
    host_ch = p->cantp.rxN && p->cantp.rx ? p->cantp.rx[0].CanTpChannelId : 0;
    n_slaves = 0;
    for (int i = 1; i < p->cantp.rxN && p->cantp.rx; i++)
        slave_ch[n_slaves++] = p->cantp.rx[i].CanTpChannelId;
    rx_cb = cb;
    dongle_mode = 1;
    seed_given = write_locked = 0;
    xfer = 0;
    started = 1;
    return 0;
}

void uds_deinit(void)
{
    started = 0;
    rx_cb = NULL;
}

/* one request to the controller (whatever txSduId), answered at once: the timeout never runs out */
int app_transmit(uint8_t txSduId, const uint8_t *req, uint16_t len, uint32_t timeoutMs, App_uds_rx_buff_type *rsp)
{
    if (!started)
        return -3;
    if (!req || !len || !rsp)
        return -2;
    rsp->rxpduid = host_ch;
    rsp->length = (uint16_t)answer(HOST, req, len, rsp->buffer);
    return 0;
}

/* the dongle decides the run mode a plain reset (11 01) enters */
int set_dongle_mode_data(void) { dongle_mode = 3; return 0; }
int set_dongle_mode_calibration(void) { dongle_mode = 6; return 0; }
int set_dongle_mode_fixture(void) { dongle_mode = 4; return 0; }
int set_dongle_mode_nomal(void) { dongle_mode = 1; return 0; }
