/*
 * Stand-in for Dokan's native library (dokan2.dll) and its kernel driver, which this machine lacks.
 * It has only the entry points that DokanNet calls on the way through a mount and its end: it records
 * each mount and holds it until its mount point is removed or its handle closed. It serves no file
 * system: nothing calls the operations that DokanNet hands in.
 * Built by src/MirrorFs/MirrorFs.csproj into libdokan2.so beside MirrorFs.exe, where Mono loads it for dokan2.dll.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define MOUNT_POINT_LENGTH 260
#define MOUNT_POINT_OFFSET 16 /* DOKAN_OPTIONS: Version, SingleThread, Options, GlobalContext, then MountPoint */
#define WAIT_OBJECT_0 0
#define WAIT_TIMEOUT 258
#define INFINITE 0xFFFFFFFFu

typedef void (*wait_callback)(void *context, int timedOut);

typedef struct mount
{
    uint16_t point[MOUNT_POINT_LENGTH];
    int closed;
    wait_callback callback;
    void *context;
    struct mount *next;
} mount;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static mount *mounts;

static int same_point(const uint16_t *a, const uint16_t *b)
{
    for (; *a != 0 || *b != 0; a++, b++)
    {
        uint16_t x = (*a >= 'a' && *a <= 'z') ? *a - 32 : *a;
        uint16_t y = (*b >= 'a' && *b <= 'z') ? *b - 32 : *b;
        if (x != y)
        {
            return 0;
        }
    }
    return 1;
}

/* Ends a mount once; its callback, if registered, runs outside the lock. */
static void end_mount(mount *m)
{
    wait_callback callback = NULL;
    pthread_mutex_lock(&lock);
    if (!m->closed)
    {
        m->closed = 1;
        callback = m->callback;
        pthread_cond_broadcast(&changed);
    }
    pthread_mutex_unlock(&lock);
    if (callback != NULL)
    {
        callback(m->context, 0);
    }
}

void DokanInit(void)
{
}

void DokanShutdown(void)
{
}

int DokanCreateFileSystem(const uint8_t *options, const void *operations, mount **handle)
{
    const uint16_t *point = *(const uint16_t *const *)(options + MOUNT_POINT_OFFSET);
    mount *m = calloc(1, sizeof(mount));
    for (int i = 0; point != NULL && point[i] != 0 && i < MOUNT_POINT_LENGTH - 1; i++)
    {
        m->point[i] = point[i];
    }
    pthread_mutex_lock(&lock);
    m->next = mounts;
    mounts = m;
    pthread_mutex_unlock(&lock);
    *handle = m;
    return 0;
}

int DokanRegisterWaitForFileSystemClosed(mount *m, void **waitHandle, wait_callback callback, void *context, uint32_t milliseconds)
{
    pthread_mutex_lock(&lock);
    int closed = m->closed;
    m->callback = callback;
    m->context = context;
    pthread_mutex_unlock(&lock);
    *waitHandle = m;
    if (closed)
    {
        callback(context, 0);
    }
    return 1;
}

uint32_t DokanWaitForFileSystemClosed(mount *m, uint32_t milliseconds)
{
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += milliseconds / 1000;
    until.tv_nsec += (long)(milliseconds % 1000) * 1000000;
    if (until.tv_nsec >= 1000000000)
    {
        until.tv_sec++;
        until.tv_nsec -= 1000000000;
    }
    pthread_mutex_lock(&lock);
    int timedOut = 0;
    while (!m->closed && !timedOut)
    {
        timedOut = milliseconds == INFINITE ? pthread_cond_wait(&changed, &lock) : pthread_cond_timedwait(&changed, &lock, &until);
    }
    int closed = m->closed;
    pthread_mutex_unlock(&lock);
    return closed ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
}

int DokanRemoveMountPoint(const uint16_t *point)
{
    int found = 0;
    pthread_mutex_lock(&lock);
    mount *m = mounts;
    pthread_mutex_unlock(&lock);
    for (; m != NULL; m = m->next)
    {
        if (!m->closed && same_point(m->point, point))
        {
            end_mount(m);
            found = 1;
        }
    }
    return found;
}

/* Ends the mount and forgets it; its memory is kept, since a waiter may still hold the handle. */
void DokanCloseHandle(mount *handle)
{
    end_mount(handle);
    pthread_mutex_lock(&lock);
    for (mount **m = &mounts; *m != NULL; m = &(*m)->next)
    {
        if (*m == handle)
        {
            *m = handle->next;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
}
