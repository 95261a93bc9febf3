/* Stand-in for the engine's native library AngelicaMobile: the file system and the text-encoding
 * entry points that ANativeRuntime.cs, AFileWrapper.cs and GameUpdateManager.cs import.
 * Files are read under the base folder (exp_af_SetBaseDir); backslashes are folder separators.
 * A "package" is a folder mounted under a path prefix. A byte-array path that is valid UTF-8 is used
 * as it is; any other is code page 936 text, turned into the file system's UTF-8 through the
 * converter that exp_init_encodingConverter keeps.
 * A C# bool is a 4-byte int here. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define MAX_PATH_LEN 2048
#define MAX_PACKAGES 64

typedef int (*encoding_converter)(int codePage, const void *in, int inLen, void *out, int outSize);

typedef struct {
	char folder[MAX_PATH_LEN];
	char prefix[MAX_PATH_LEN];
	int backup;
} package;

static encoding_converter s_wc2as, s_as2wc;
static char s_baseDir[MAX_PATH_LEN], s_backupBaseDir[MAX_PATH_LEN];
static package s_packages[MAX_PACKAGES];
static int s_packageCount;
static int s_readOnly, s_copyBackup;

static void to_slashes(char *s)
{
	for (; *s; s++)
		if (*s == '\\') *s = '/';
}

/* Whether the bytes are well-formed UTF-8 (plain ASCII is). */
static int is_utf8(const unsigned char *s, int len)
{
	int i = 0, k, n;
	while (i < len) {
		n = s[i] < 0x80 ? 0 : s[i] < 0xC2 ? -1 : s[i] < 0xE0 ? 1 : s[i] < 0xF0 ? 2 : s[i] < 0xF5 ? 3 : -1;
		if (n < 0 || i + n >= len) return 0;
		for (k = 1; k <= n; k++)
			if ((s[i + k] & 0xC0) != 0x80) return 0;
		i += n + 1;
	}
	return 1;
}

/* Path bytes to UTF-8: valid UTF-8 as it is, code page 936 through the managed converter. */
static void path_from_bytes(const unsigned char *in, int len, char *out, int outSize)
{
	int i, n, o = 0;
	if (is_utf8(in, len) || !s_as2wc) {
		n = len < outSize - 1 ? len : outSize - 1;
		memcpy(out, in, n);
		out[n] = 0;
		return;
	}
	n = s_as2wc(936, in, len, NULL, 0);
	unsigned short *w = malloc((n + 1) * sizeof(unsigned short));
	n = s_as2wc(936, in, len, w, n);
	for (i = 0; i < n && o < outSize - 4; i++) {
		unsigned int c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) out[o++] = c;
		else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
		else { out[o++] = 0xF0 | c >> 18; out[o++] = 0x80 | (c >> 12 & 0x3F); out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
	}
	out[o] = 0;
	free(w);
}

static void join(char *out, const char *dir, const char *path)
{
	if (dir[0]) snprintf(out, MAX_PATH_LEN, "%s/%s", dir, path);
	else snprintf(out, MAX_PATH_LEN, "%s", path);
}

static int is_file(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

/* Finds a file in the mounted packages (in mount order), then under the base folder.
 * Returns the package's index + 1, 0 for a loose file, -1 when it is nowhere. */
static int resolve(const char *name, char *out)
{
	char path[MAX_PATH_LEN];
	int i;
	snprintf(path, sizeof(path), "%s", name);
	to_slashes(path);
	for (i = 0; i < s_packageCount; i++) {
		size_t n = strlen(s_packages[i].prefix);
		if (strncasecmp(path, s_packages[i].prefix, n) == 0 && path[n] == '/') {
			join(out, s_packages[i].folder, path + n + 1);
			if (is_file(out)) return i + 1;
		}
	}
	join(out, s_baseDir, path);
	return is_file(out) ? 0 : -1;
}

static void make_parent_dirs(char *path)
{
	char *p;
	for (p = path + 1; *p; p++) {
		if (*p != '/') continue;
		*p = 0;
		mkdir(path, 0777);
		*p = '/';
	}
}

static int write_file(char *path, const unsigned char *data, int length)
{
	FILE *f;
	make_parent_dirs(path);
	f = fopen(path, "wb");
	if (!f) return 0;
	fwrite(data, 1, length, f);
	fclose(f);
	return 1;
}

/* Reads a whole file into a malloc'ed buffer; the copy-backup setting copies a file found in a
 * backup package out under the base folder. */
static int read_all(const char *name, unsigned char **data, int *length)
{
	char full[MAX_PATH_LEN], copy[MAX_PATH_LEN];
	FILE *f;
	long size;
	int where = resolve(name, full);
	*data = NULL;
	*length = 0;
	if (where < 0 || !(f = fopen(full, "rb"))) return 0;
	fseek(f, 0, SEEK_END);
	size = ftell(f);
	fseek(f, 0, SEEK_SET);
	*data = malloc(size + 1);
	*length = (int)fread(*data, 1, size, f);
	fclose(f);
	if (where > 0 && s_packages[where - 1].backup && s_copyBackup) {
		join(copy, s_baseDir, name);
		to_slashes(copy);
		write_file(copy, *data, *length);
	}
	return 1;
}

static int open_package(const unsigned char *pck, int pckLen, const unsigned char *folder, int folderLen, int backup)
{
	char name[MAX_PATH_LEN];
	package *p;
	size_t n;
	if (s_packageCount == MAX_PACKAGES) return 0;
	p = &s_packages[s_packageCount];
	path_from_bytes(pck, pckLen, name, sizeof(name));
	to_slashes(name);
	join(p->folder, backup ? s_backupBaseDir : s_baseDir, name);
	path_from_bytes(folder, folderLen, p->prefix, sizeof(p->prefix));
	to_slashes(p->prefix);
	n = strlen(p->prefix);
	if (n && p->prefix[n - 1] == '/') p->prefix[n - 1] = 0;
	p->backup = backup;
	s_packageCount++;
	return 1;
}

/* Native code here reads only through the functions below, which already see the packages,
 * so there is no C runtime FILE hook to install. */
void setupAssetFILEWrapper(void)
{
}

void exp_init_encodingConverter(encoding_converter wc2as, encoding_converter as2wc)
{
	s_wc2as = wc2as;
	s_as2wc = as2wc;
}

int exp_af_Initialize(void)
{
	s_packageCount = 0;
	return 1;
}

int exp_af_Finalize(void)
{
	s_packageCount = 0;
	return 1;
}

int exp_af_SetBaseDir(const char *dir)
{
	snprintf(s_baseDir, sizeof(s_baseDir), "%s", dir);
	to_slashes(s_baseDir);
	return 1;
}

int exp_af_SetBackupBaseDir(const char *dir)
{
	snprintf(s_backupBaseDir, sizeof(s_backupBaseDir), "%s", dir);
	to_slashes(s_backupBaseDir);
	return 1;
}

int exp_af_ReadFileAllBytes(const unsigned char *path, int pathLen, unsigned char **data, int *length)
{
	char name[MAX_PATH_LEN];
	path_from_bytes(path, pathLen, name, sizeof(name));
	return read_all(name, data, length);
}

/* 0: read and written; 1: no such file; 2: the disk copy could not be written (or the file
 * system is read-only). The data is handed back either way once it was read. */
int exp_af_ReadAndWriteToDisk(const unsigned char *path, int pathLen, unsigned char **data, int *length,
	const unsigned char *specPath, int specPathLen)
{
	char name[MAX_PATH_LEN], target[MAX_PATH_LEN];
	path_from_bytes(path, pathLen, name, sizeof(name));
	if (!read_all(name, data, length)) return 1;
	if (s_readOnly) return 2;
	path_from_bytes(specPath, specPathLen, target, sizeof(target));
	to_slashes(target);
	return write_file(target, *data, *length) ? 0 : 2;
}

void exp_af_ReleaseFileBuffer(void *buf)
{
	free(buf);
}

/* A package here is a folder, so every file starts at offset 0 of its own disk file, whose path
 * goes to pck. Returns -1 when the file is nowhere. */
int exp_af_GetFileOffset(const char *file, char *pck, int len, int *isInner)
{
	char full[MAX_PATH_LEN];
	int where = resolve(file, full);
	*isInner = where > 0;
	if (where < 0) return -1;
	snprintf(pck, len, "%s", full);
	return 0;
}

void exp_af_SetReadOnly(int b)
{
	s_readOnly = b;
}

/* Paths are always kept as given, and folder packages are neither encrypted nor compressed,
 * so these three settings change nothing here. */
void exp_af_SetKeepFullPath(int b)
{
}

void exp_af_SetAlgorithmID(int id)
{
}

void exp_af_SetUnity3dLZMA(int value)
{
}

void exp_af_SetCopyBackupFilePackage(int isCopy)
{
	s_copyBackup = isCopy;
}

int exp_af_OpenFilePackage(const unsigned char *pck, int pckLen, const unsigned char *folder, int folderLen)
{
	return open_package(pck, pckLen, folder, folderLen, 0);
}

int exp_af_OpenBackupFilePackage(const unsigned char *pck, int pckLen, const unsigned char *folder, int folderLen)
{
	return open_package(pck, pckLen, folder, folderLen, 1);
}

void exp_af_CloseAllFilePackages(void)
{
	s_packageCount = 0;
}

int exp_af_IsFileExist(const char *file)
{
	char full[MAX_PATH_LEN];
	return resolve(file, full) >= 0;
}

/* The response cipher is not part of this stand-in: it encrypts nothing and answers failure. */
int encrypt_Response(const unsigned char *src, int srcLen, unsigned char *dest, int outLen)
{
	return 0;
}
