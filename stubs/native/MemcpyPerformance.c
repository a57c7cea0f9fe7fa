/* Stands in for MemcpyPerformance.dll (memory copy timing) under Mono on Linux: built into
   libMemcpyPerformance.so, which Mono loads for "MemcpyPerformance.dll". The copies are real and timed. */
#include <stdlib.h>
#include <string.h>
#include <time.h>

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* Copies buf_size bytes iters times; returns the seconds spent, 0 when the buffers cannot be had. */
double memcpy_speed(unsigned long long buf_size, unsigned long long iters)
{
    char *src = malloc(buf_size ? buf_size : 1);
    char *dst = malloc(buf_size ? buf_size : 1);
    double start, spent;
    unsigned long long i;

    if (src == NULL || dst == NULL)
    {
        free(src);
        free(dst);
        return 0;
    }
    memset(src, 0x5A, buf_size);
    start = now_seconds();
    for (i = 0; i < iters; i++)
    {
        memcpy(dst, src, buf_size);
        /* keeps the compiler from dropping a copy nobody reads */
        __asm__ __volatile__("" : : "r"(dst) : "memory");
    }
    spent = now_seconds() - start;
    free(src);
    free(dst);
    return spent;
}

/* Copies copySize bytes in splitCount pieces, runs times; returns the microseconds of one run on average. */
double GetMemcpySpendTime(int copySize, int splitCount, int runs)
{
    size_t size = copySize > 0 ? (size_t)copySize : 1;
    size_t piece;
    char *src, *dst;
    double start, spent;
    int r, p;

    if (splitCount < 1) splitCount = 1;
    if (runs < 1) runs = 1;
    piece = size / splitCount;
    src = malloc(size);
    dst = malloc(size);
    if (src == NULL || dst == NULL)
    {
        free(src);
        free(dst);
        return 0;
    }
    memset(src, 0x5A, size);
    start = now_seconds();
    for (r = 0; r < runs; r++)
    {
        for (p = 0; p < splitCount; p++)
        {
            /* the last piece takes what the division leaves */
            size_t len = p == splitCount - 1 ? size - piece * p : piece;
            memcpy(dst + piece * p, src + piece * p, len);
        }
        __asm__ __volatile__("" : : "r"(dst) : "memory");
    }
    spent = now_seconds() - start;
    free(src);
    free(dst);
    return spent * 1e6 / runs;
}
