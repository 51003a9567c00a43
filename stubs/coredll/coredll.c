/*
 * A plain stand-in for the board's ADC1: stream driver behind coredll.dll, for running IOControl
 * on a machine without the board. It exports only CreateFileW, DeviceIoControl and CloseHandle.
 * The driver's values live in a text file (ADC1_REGISTERS, else ADC1.reg in the working folder),
 * one line a value: function, channel, value, in hex. Read functions give the stored value (0 where
 * none); every other function stores the out-buffer's value.
 */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>

#define MAX_VALUES 4096
#define ADC1_HANDLE ((void *)1)
#define INVALID_HANDLE_VALUE ((void *)-1)

static unsigned functions[MAX_VALUES], channels[MAX_VALUES], values[MAX_VALUES];
static int count;

static const char *registers_path(void)
{
    const char *path = getenv("ADC1_REGISTERS");
    return path ? path : "ADC1.reg";
}

static void load_values(void)
{
    FILE *f = fopen(registers_path(), "r");
    count = 0;
    if (!f)
        return;
    while (count < MAX_VALUES &&
           fscanf(f, "%x %x %x", &functions[count], &channels[count], &values[count]) == 3)
        count++;
    fclose(f);
}

static int save_values(void)
{
    FILE *f = fopen(registers_path(), "w");
    int i;
    if (!f)
        return 0;
    for (i = 0; i < count; i++)
        fprintf(f, "%x %x %x\n", functions[i], channels[i], values[i]);
    fclose(f);
    return 1;
}

static int find_value(unsigned function, unsigned channel)
{
    int i;
    for (i = 0; i < count; i++)
        if (functions[i] == function && channels[i] == channel)
            return i;
    return -1;
}

static unsigned get_le32(const unsigned char *b)
{
    return b[0] | (b[1] << 8) | (b[2] << 16) | ((unsigned)b[3] << 24);
}

static void put_le32(unsigned char *b, unsigned v)
{
    b[0] = v & 0xff;
    b[1] = (v >> 8) & 0xff;
    b[2] = (v >> 16) & 0xff;
    b[3] = (v >> 24) & 0xff;
}

void *CreateFileW(const uint16_t *name, unsigned access, unsigned share, void *security,
                  unsigned creation, unsigned flags, void *template_file)
{
    const char *adc1 = "ADC1:";
    int i;
    for (i = 0; adc1[i]; i++)
        if (name[i] != (uint16_t)adc1[i])
            return INVALID_HANDLE_VALUE;
    return name[i] == 0 ? ADC1_HANDLE : INVALID_HANDLE_VALUE;
}

int DeviceIoControl(void *device, unsigned code, unsigned char *in, unsigned in_size,
                    unsigned char *out, unsigned out_size, unsigned *returned, void *overlapped)
{
    unsigned function = (code >> 2) & 0xFFF;
    unsigned channel;
    int i;
    if (device != ADC1_HANDLE || in_size < 4 || out_size < 4)
        return 0;
    channel = get_le32(in);
    load_values();
    i = find_value(function, channel);
    switch (function)
    {
    case 0x26d: case 0x26f: case 0x277: case 0x325: case 0x32a:
        put_le32(out, i < 0 ? 0 : values[i]);
        *returned = 4;
        return 1;
    }
    if (i < 0)
    {
        if (count == MAX_VALUES)
            return 0;
        i = count++;
        functions[i] = function;
        channels[i] = channel;
    }
    values[i] = get_le32(out);
    return save_values();
}

int CloseHandle(void *handle)
{
    return handle == ADC1_HANDLE;
}
