/*
 * Stand-in for the native half of the original library: the parts of MFC, ATL and the C runtime
 * that it linked statically and that the bridge reaches (CString, CPlex, CArchive, the MFC
 * exceptions, the module's DllMain calls and the native locks). It is not MFC: each function does
 * only what the bridge and its host need of it, on the layouts the bridge reads.
 *
 * Compiled against Mono's headers but not linked with libmono: the exceptions are raised in the
 * Mono runtime that loads this library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <mono/metadata/exception.h>
#include <mono/metadata/appdomain.h>

/* A CString holds its character buffer first. */
typedef struct CString
{
	char *data;
} CString;

/* A block of list nodes: the link to the next block, then the nodes. */
typedef struct CPlex
{
	struct CPlex *next;
} CPlex;

/* An archive over a file; the bridge reads its mode at offset 24 (bit 0 set when loading). */
typedef struct CArchive
{
	FILE *file;
	char reserved[24 - sizeof(FILE *)];
	int mode;
} CArchive;

#define NATIVE_LOCK_KINDS 16

static pthread_mutex_t native_locks[NATIVE_LOCK_KINDS];
static pthread_once_t native_locks_once = PTHREAD_ONCE_INIT;

CString *ConstructString(CString *str)
{
	str->data = strdup("");
	return str;
}

CString *AssignString(CString *str, const char *source)
{
	char *copy = strdup(source != NULL ? source : "");

	free(str->data);
	str->data = copy;
	return str;
}

void DestroyString(CString *str)
{
	free(str->data);
	str->data = NULL;
}

char *GetStringBuffer(CString *str)
{
	return str->data;
}

/* Adds a block with room for max elements of elementSize bytes at the head of the chain. */
CPlex *PlexCreate(CPlex **head, unsigned int max, unsigned int elementSize)
{
	CPlex *block = malloc(sizeof(CPlex) + (size_t)max * elementSize);

	block->next = *head;
	*head = block;
	return block;
}

void PlexFreeDataChain(CPlex *plex)
{
	while (plex != NULL)
	{
		CPlex *next = plex->next;
		free(plex);
		plex = next;
	}
}

/* Opens an archive on a file, for loading when loading is nonzero, else for storing. */
CArchive *ArchiveOpen(const char *path, int loading)
{
	FILE *file = fopen(path, loading ? "rb" : "wb");
	CArchive *ar;

	if (file == NULL)
	{
		return NULL;
	}
	ar = calloc(1, sizeof(CArchive));
	ar->file = file;
	ar->mode = loading ? 1 : 0;
	return ar;
}

void ArchiveClose(CArchive *ar)
{
	fclose(ar->file);
	free(ar);
}

unsigned int ArchiveRead(CArchive *ar, void *buffer, unsigned int count)
{
	return (unsigned int)fread(buffer, 1, count, ar->file);
}

void ArchiveWrite(CArchive *ar, void *buffer, unsigned int count)
{
	fwrite(buffer, 1, count, ar->file);
}

/* Raises System.IO.IOException naming the archive exception's cause. */
void AfxThrowArchiveException(int cause, const char *fileName)
{
	char message[512];

	snprintf(message, sizeof(message), "Archive exception, cause %d%s%s", cause, fileName != NULL ? ": " : "", fileName != NULL ? fileName : "");
	mono_raise_exception(mono_exception_from_name_msg(mono_get_corlib(), "System.IO", "IOException", message));
}

/* Raises System.ArgumentException. */
void AfxThrowInvalidArgException(void)
{
	mono_raise_exception(mono_get_exception_argument(NULL, "Invalid argument."));
}

void delete(void *pointer)
{
	free(pointer);
}

/*
 * The module's DllMain calls (reason 1 attaches, reason 0 detaches): this stand-in keeps no
 * per-module state, so each call succeeds.
 */
int RawDllMain(void *hInstance, unsigned int reason, void *reserved)
{
	return 1;
}

int InternalDllMain(void *hInstance, unsigned int reason, void *reserved)
{
	return RawDllMain(hInstance, reason, reserved);
}

int AfxIsModuleDll(void)
{
	return 1;
}

/* The instance handle is the base address this library is loaded at. */
void *AfxGetInstanceHandleHelper(void)
{
	Dl_info info;

	if (dladdr((void *)AfxGetInstanceHandleHelper, &info) == 0)
	{
		return NULL;
	}
	return info.dli_fbase;
}

static void init_native_locks(void)
{
	pthread_mutexattr_t attributes;
	int kind;

	pthread_mutexattr_init(&attributes);
	pthread_mutexattr_settype(&attributes, PTHREAD_MUTEX_RECURSIVE);
	for (kind = 0; kind < NATIVE_LOCK_KINDS; kind++)
	{
		pthread_mutex_init(&native_locks[kind], &attributes);
	}
	pthread_mutexattr_destroy(&attributes);
}

void EnterNativeLock(int kind)
{
	pthread_once(&native_locks_once, init_native_locks);
	pthread_mutex_lock(&native_locks[kind]);
}

void LeaveNativeLock(int kind)
{
	pthread_mutex_unlock(&native_locks[kind]);
}

/* Ends the C runtime's work without ending the process: flushes every open stream. */
void _cexit(void)
{
	fflush(NULL);
}
