/* Stand-in for AutoCAD's accore.dll: the status-bar progress meter functions, exported under their
   x64 MSVC-mangled names (as the plug-ins import them) through assembler labels. ELF linkers read
   "@" in a symbol as a version mark, so the labels carry "$" and native/mangle.py puts the "@" back
   into the linked library. The meter keeps its label, range and position; acStandInProgress reads
   them back. */
#include <string.h>

static char meter_label[256];
static int meter_min, meter_max, meter_pos, meter_on;

int set_meter(const char *label, int minPos, int maxPos) __asm__("\"?acedSetStatusBarProgressMeter$$YAHPEB_WHH$Z\"");
int set_meter(const char *label, int minPos, int maxPos)
{
    if (maxPos < minPos)
        return -1;
    strncpy(meter_label, label ? label : "", sizeof meter_label - 1);
    meter_min = minPos; meter_max = maxPos; meter_pos = minPos; meter_on = 1;
    return 0;
}

int set_meter_pos(int pos) __asm__("\"?acedSetStatusBarProgressMeterPos$$YAHH$Z\"");
int set_meter_pos(int pos)
{
    if (!meter_on)
        return -1;
    meter_pos = pos < meter_min ? meter_min : pos > meter_max ? meter_max : pos;
    return 0;
}

int restore_bar(void) __asm__("\"?acedRestoreStatusBar$$YAXXZ\"");
int restore_bar(void)
{
    meter_on = 0;
    meter_label[0] = 0;
    return 0;
}

/* 1 while a meter is shown; fills the label and range. */
int acStandInProgress(char *label, int size, int *minPos, int *maxPos, int *pos)
{
    if (label && size > 0) { strncpy(label, meter_label, size - 1); label[size - 1] = 0; }
    if (minPos) *minPos = meter_min;
    if (maxPos) *maxPos = meter_max;
    if (pos) *pos = meter_pos;
    return meter_on;
}
