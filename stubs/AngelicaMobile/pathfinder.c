/*
 * Stand-in for the path finder of the engine's native library AngelicaMobile (the API_PathFinder_* entry points
 * that CGamePathFinder.cs imports). cdecl; a C# bool is a 4-byte int.
 *
 * The map of scene <id> is the text file "maps/<id>.txt", read through the file functions (packages, then the base
 * folder):
 *   <width> <height>                 size in cells; a cell is one world unit, cell (x, z) covers [x, x+1) x [z, z+1)
 *   <height rows of width chars>     row z, cells x = 0..width-1: '#' blocked, '.' walkable, '0'-'9' walkable in
 *                                    that region (region 0 elsewhere)
 *   item|mine <tid> <w> <h>          optional footprints: items in big cells, mines in cells (1 x 1 if not listed)
 * Cell id = z * width + x. A big cell is 2 x 2 cells, id = bz * (width / 2) + bx. A footprint starts at its
 * left-top (smallest x and z) cell and is turned a quarter for an odd dir. Items, boards (one big cell each) and
 * mines block the cells they cover; walls and closed doors block the edge between their two cells (a search for
 * the owner passes closed doors). Red cells are those under items and mines, blue cells those under boards.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX(a, b) ((a) > (b) ? (a) : (b))
#define ABS(a) ((a) < 0 ? -(a) : (a))

typedef struct { float x, z; } Pos2D;
typedef struct { int one, another; } MapWallPos;
typedef void (*CopyPathData)(const Pos2D *pt, int len);

enum { K_FREE, K_ITEM, K_BOARD, K_MINE, K_WALL, K_DOOR };
typedef struct { int kind, x, z, w, h, open; } Obj; /* walls and doors keep their cells in x and z */
typedef struct { int kind, tid, w, h; } Tmpl;

/* The file functions of this library (angelica.c). */
int exp_af_ReadFileAllBytes(const unsigned char *path, int pathLen, unsigned char **data, int *length);
void exp_af_ReleaseFileBuffer(void *buf);

static int s_w, s_h, s_nobj, s_ntmpl;
static unsigned char *s_blocked, *s_region, *s_edge;
static int *s_occ, *s_mem;
static Obj *s_obj;
static Tmpl *s_tmpl;

int API_PathFinder_InitMapDataPool(int bLoadFromPck)
{
    /* Maps are read when loaded, through the file functions, which look in the mounted packages and then under the
     * base folder: one read serves both sources, so there is nothing to set up. */
    return 0;
}

void API_PathFinder_ClearMapData(void)
{
    free(s_blocked); free(s_region); free(s_edge); free(s_occ); free(s_obj); free(s_tmpl);
    s_blocked = s_region = s_edge = NULL;
    s_occ = NULL; s_obj = NULL; s_tmpl = NULL;
    s_w = s_h = s_nobj = s_ntmpl = 0;
}

void API_PathFinder_ReleaseMem(void)
{
    free(s_mem);
    s_mem = NULL;
}

void API_PathFinder_Release(void)
{
    API_PathFinder_ClearMapData();
    API_PathFinder_ReleaseMem();
}

int API_PathFinder_LoadMapData(int id)
{
    char path[64], ch, kind[16];
    unsigned char *data;
    int w, h, tid, tw, th, i, n = snprintf(path, sizeof path, "maps/%d.txt", id);
    if (!exp_af_ReadFileAllBytes((unsigned char *)path, n, &data, &n))
        return 0;
    FILE *f = fmemopen(data, n, "r");
    if (!f || fscanf(f, "%d %d", &w, &h) != 2 || w <= 0 || h <= 0) {
        if (f)
            fclose(f);
        exp_af_ReleaseFileBuffer(data);
        return 0;
    }
    API_PathFinder_ClearMapData();
    s_blocked = calloc(w * h, 1); s_region = calloc(w * h, 1); s_edge = calloc(w * h, 1);
    s_occ = calloc(w * h, sizeof(int));
    for (i = 0; i < w * h && fscanf(f, " %c", &ch) == 1; ++i) {
        s_blocked[i] = ch == '#';
        s_region[i] = ch >= '0' && ch <= '9' ? ch - '0' : 0;
    }
    while (i == w * h && fscanf(f, "%15s %d %d %d", kind, &tid, &tw, &th) == 4) {
        s_tmpl = realloc(s_tmpl, (s_ntmpl + 1) * sizeof(Tmpl));
        s_tmpl[s_ntmpl++] = (Tmpl){ strcmp(kind, "mine") ? K_ITEM : K_MINE, tid, tw, th };
    }
    fclose(f);
    exp_af_ReleaseFileBuffer(data);
    s_w = w; s_h = h;
    if (i < w * h)
        API_PathFinder_ClearMapData();
    return i == w * h;
}

int API_PathFinder_GetMapWidth(void) { return s_w; }
int API_PathFinder_GetMapHeight(void) { return s_h; }

static int ifloor(float v)
{
    int i = (int)v;
    return i - (v < i);
}

static int cell_at(float x, float z)
{
    int cx = ifloor(x), cz = ifloor(z);
    return cx < 0 || cz < 0 || cx >= s_w || cz >= s_h ? -1 : cz * s_w + cx;
}

int API_PathFinder_GetCellId(Pos2D pos) { return cell_at(pos.x, pos.z); }

int API_PathFinder_GetRegionID(float x, float z)
{
    int c = cell_at(x, z);
    return c < 0 ? 0 : s_region[c];
}

/* With no map nothing blocks; outside a loaded map every cell blocks. */
int API_PathFinder_IsCellReachable(int cell_id)
{
    if (!s_w)
        return 1;
    return cell_id >= 0 && cell_id < s_w * s_h && !s_blocked[cell_id] && !s_occ[cell_id];
}

static int edge_blocked(int a, int b, int owner)
{
    if (!s_edge[a] || !s_edge[b])
        return 0;
    for (int i = 0; i < s_nobj; ++i) {
        Obj *o = &s_obj[i];
        if ((o->kind == K_WALL || (o->kind == K_DOOR && !o->open && !owner)) &&
            ((o->x == a && o->z == b) || (o->x == b && o->z == a)))
            return 1;
    }
    return 0;
}

static void occupy(Obj *o, int by)
{
    for (int z = o->z; z < o->z + o->h; ++z)
        for (int x = o->x; x < o->x + o->w; ++x)
            s_occ[z * s_w + x] += by;
}

static int place(Obj o)
{
    if (o.kind == K_WALL || o.kind == K_DOOR) {
        if (o.x < 0 || o.z < 0 || o.x >= s_w * s_h || o.z >= s_w * s_h)
            return -1;
        s_edge[o.x]++;
        s_edge[o.z]++;
    } else {
        if (o.x < 0 || o.z < 0 || o.x + o.w > s_w || o.z + o.h > s_h)
            return -1;
        occupy(&o, 1);
    }
    s_obj = realloc(s_obj, (s_nobj + 1) * sizeof(Obj));
    s_obj[s_nobj] = o;
    return ++s_nobj;
}

static void remove_obj(int id)
{
    if (id < 1 || id > s_nobj || s_obj[id - 1].kind == K_FREE)
        return;
    Obj *o = &s_obj[id - 1];
    if (o->kind == K_WALL || o->kind == K_DOOR) {
        s_edge[o->x]--;
        s_edge[o->z]--;
    } else {
        occupy(o, -1);
    }
    o->kind = K_FREE;
}

static Obj footprint(int kind, int x, int z, int tid, int dir, int scale)
{
    Obj o = { kind, x * scale, z * scale, scale, scale, 0 };
    for (int i = 0; i < s_ntmpl; ++i)
        if (s_tmpl[i].kind == kind && s_tmpl[i].tid == tid) {
            o.w = (dir % 2 ? s_tmpl[i].h : s_tmpl[i].w) * scale;
            o.h = (dir % 2 ? s_tmpl[i].w : s_tmpl[i].h) * scale;
        }
    return o;
}

int API_PathFinder_PlaceItem(int lt_big_cell_id, int item_tid, int dir)
{
    int bw = s_w / 2;
    if (bw < 1 || lt_big_cell_id < 0)
        return -1;
    return place(footprint(K_ITEM, lt_big_cell_id % bw, lt_big_cell_id / bw, item_tid, dir, 2));
}

int API_PathFinder_PlaceBoard(int big_cell_id, int board_tid)
{
    int bw = s_w / 2;
    if (bw < 1 || big_cell_id < 0)
        return -1;
    return place(footprint(K_BOARD, big_cell_id % bw, big_cell_id / bw, board_tid, 0, 2));
}

int API_PathFinder_PlaceMine(int lt_cell_id, int mine_tid, int dir)
{
    if (!s_w || lt_cell_id < 0)
        return -1;
    return place(footprint(K_MINE, lt_cell_id % s_w, lt_cell_id / s_w, mine_tid, dir, 1));
}

int API_PathFinder_PlaceWall(MapWallPos wpos, int wall_tid)
{
    return place((Obj){ K_WALL, wpos.one, wpos.another, 0, 0, 0 });
}

int API_PathFinder_PlaceDoor(MapWallPos wpos, int door_tid, int open)
{
    return place((Obj){ K_DOOR, wpos.one, wpos.another, 0, 0, open });
}

void API_PathFinder_OpenDoor(int id, int open)
{
    if (id >= 1 && id <= s_nobj && s_obj[id - 1].kind == K_DOOR)
        s_obj[id - 1].open = open;
}

void API_PathFinder_RemoveItem(int id) { remove_obj(id); }
void API_PathFinder_RemoveBoard(int id) { remove_obj(id); }
void API_PathFinder_RemoveMine(int id) { remove_obj(id); }
void API_PathFinder_RemoveWall(int id) { remove_obj(id); }
void API_PathFinder_RemoveDoor(int id) { remove_obj(id); }

/* Walks the cells the segment crosses; on the first blocked cell (or edge into it) gives the point just before it
 * and the left-top (min x, max z) and right-bottom (max x, min z) corners of that cell. */
int API_PathFinder_GetReachablePos(Pos2D src, Pos2D dest, Pos2D *stop, Pos2D *stoplt, Pos2D *stoprb)
{
    if (!s_w)
        return 1;
    int cx = ifloor(src.x), cz = ifloor(src.z), tx = ifloor(dest.x), tz = ifloor(dest.z);
    float dx = dest.x - src.x, dz = dest.z - src.z, len = MAX(ABS(dx), ABS(dz));
    int sx = dx > 0 ? 1 : -1, sz = dz > 0 ? 1 : -1, nx = abs(tx - cx), nz = abs(tz - cz);
    float tmx = dx != 0 ? ((cx + (dx > 0)) - src.x) / dx : INFINITY, tdx = dx != 0 ? ABS(1 / dx) : INFINITY;
    float tmz = dz != 0 ? ((cz + (dz > 0)) - src.z) / dz : INFINITY, tdz = dz != 0 ? ABS(1 / dz) : INFINITY;
    while (nx + nz > 0) {
        int px = cx, pz = cz;
        float t;
        if (nz == 0 || (nx > 0 && tmx < tmz)) {
            t = tmx; tmx += tdx; cx += sx; nx--;
        } else {
            t = tmz; tmz += tdz; cz += sz; nz--;
        }
        int in = cx >= 0 && cz >= 0 && cx < s_w && cz < s_h, from = pz * s_w + px, to = cz * s_w + cx;
        int inFrom = px >= 0 && pz >= 0 && px < s_w && pz < s_h;
        if (!in || !API_PathFinder_IsCellReachable(to) || (inFrom && edge_blocked(from, to, 0))) {
            t = MAX(0, t - 0.01f / len);
            *stop = (Pos2D){ src.x + dx * t, src.z + dz * t };
            *stoplt = (Pos2D){ (float)cx, (float)(cz + 1) };
            *stoprb = (Pos2D){ (float)(cx + 1), (float)cz };
            return 0;
        }
    }
    return 1;
}

static float rect_dist2(float x, float z, int cx, int cz)
{
    float ex = MAX(MAX(cx - x, x - (cx + 1)), 0), ez = MAX(MAX(cz - z, z - (cz + 1)), 0);
    return ex * ex + ez * ez;
}

static int skill_blocked(float x, float z, float r, Pos2D src)
{
    for (int cz = ifloor(z - r); cz <= ifloor(z + r); ++cz)
        for (int cx = ifloor(x - r); cx <= ifloor(x + r); ++cx) {
            int in = cx >= 0 && cz >= 0 && cx < s_w && cz < s_h;
            if ((!in || !API_PathFinder_IsCellReachable(cz * s_w + cx)) && rect_dist2(x, z, cx, cz) <= r * r &&
                rect_dist2(src.x, src.z, cx, cz) > r * r)
                return 1;
        }
    return 0;
}

/* Moves a disc of the given radius along the segment in steps of a tenth of a unit; obstacles the disc already
 * touches at src do not stop it. */
int API_PathFinder_GetReachablePos4Skill(Pos2D src, Pos2D dest, Pos2D *stop, float radius)
{
    if (!s_w)
        return 1;
    float dx = dest.x - src.x, dz = dest.z - src.z;
    int n = (int)(MAX(ABS(dx), ABS(dz)) * 10 + 0.999f);
    Pos2D prev = src;
    for (int i = 1; i <= n; ++i) {
        Pos2D p = { src.x + dx * i / n, src.z + dz * i / n };
        int a = cell_at(prev.x, prev.z), b = cell_at(p.x, p.z);
        if ((a >= 0 && b >= 0 && a != b && edge_blocked(a, b, 0)) || skill_blocked(p.x, p.z, radius, src)) {
            *stop = prev;
            return 0;
        }
        prev = p;
    }
    return 1;
}

/* Breadth-first search over the four neighbours of each cell; the path is src, the centres of the cells where it
 * turns, and dest. */
static int find_path(Pos2D src, Pos2D dest, CopyPathData cb, int owner)
{
    int sc = cell_at(src.x, src.z), dc = cell_at(dest.x, dest.z), n = s_w * s_h, head = 0, tail = 0;
    if (sc < 0 || dc < 0 || !API_PathFinder_IsCellReachable(dc))
        return 0;
    int *prev = malloc(n * sizeof(int)), *queue = malloc(n * sizeof(int));
    for (int i = 0; i < n; ++i)
        prev[i] = -1;
    prev[sc] = sc;
    queue[tail++] = sc;
    while (head < tail && prev[dc] < 0) {
        int c = queue[head++], x = c % s_w, z = c / s_w;
        int nb[4] = { x > 0 ? c - 1 : -1, x < s_w - 1 ? c + 1 : -1, z > 0 ? c - s_w : -1, z < s_h - 1 ? c + s_w : -1 };
        for (int k = 0; k < 4; ++k)
            if (nb[k] >= 0 && prev[nb[k]] < 0 && API_PathFinder_IsCellReachable(nb[k]) && !edge_blocked(c, nb[k], owner)) {
                prev[nb[k]] = c;
                queue[tail++] = nb[k];
            }
    }
    int found = prev[dc] >= 0, len = 0;
    if (found) {
        Pos2D *pts = malloc((n + 1) * sizeof(Pos2D));
        pts[len++] = dest;
        for (int c = dc; c != sc; c = prev[c])
            if (prev[c] != sc && c - prev[c] != prev[c] - prev[prev[c]])
                pts[len++] = (Pos2D){ prev[c] % s_w + 0.5f, prev[c] / s_w + 0.5f };
        pts[len++] = src;
        for (int i = 0; i < len / 2; ++i) {
            Pos2D t = pts[i];
            pts[i] = pts[len - 1 - i];
            pts[len - 1 - i] = t;
        }
        cb(pts, len);
        free(pts);
    }
    free(prev);
    free(queue);
    return found;
}

int API_PathFinder_FindPath(Pos2D src, Pos2D dest, CopyPathData cb) { return s_w && find_path(src, dest, cb, 0); }
int API_PathFinder_FindPath4Owner(Pos2D src, Pos2D dest, CopyPathData cb) { return s_w && find_path(src, dest, cb, 1); }

static void collect(int **ptr, int *num, int blue)
{
    unsigned char *mark = calloc(s_w * s_h + 1, 1);
    for (int i = 0; i < s_nobj; ++i) {
        Obj *o = &s_obj[i];
        if (o->kind == K_ITEM || o->kind == K_MINE || (blue && o->kind == K_BOARD))
            for (int z = o->z; z < o->z + o->h; ++z)
                for (int x = o->x; x < o->x + o->w; ++x)
                    mark[z * s_w + x] = 1;
    }
    free(s_mem);
    s_mem = malloc((s_w * s_h + 1) * sizeof(int));
    *num = 0;
    for (int c = 0; c < s_w * s_h; ++c)
        if (mark[c])
            s_mem[(*num)++] = c;
    free(mark);
    *ptr = s_mem;
}

void API_PathFinder_GetAllRedCell(int **ptr, int *num) { collect(ptr, num, 0); }
void API_PathFinder_GetAllBlueAndRedCell(int **ptr, int *num) { collect(ptr, num, 1); }
