/* Stand-in for AutoCAD's accore.dll: the status-bar progress meter functions, exported under their
   x64 MSVC-mangled names (as the plug-ins import them) through assembler labels. ELF linkers read
   "@" in a symbol as a version mark, so the labels carry "$" and native/mangle.py puts the "@" back
   into the linked library. There is no status bar here: each call succeeds and shows nothing. */

int set_meter(const char *label, int minPos, int maxPos) __asm__("\"?acedSetStatusBarProgressMeter$$YAHPEB_WHH$Z\"");
int set_meter(const char *label, int minPos, int maxPos)
{
    return 0;
}

int set_meter_pos(int pos) __asm__("\"?acedSetStatusBarProgressMeterPos$$YAHH$Z\"");
int set_meter_pos(int pos)
{
    return 0;
}

int restore_bar(void) __asm__("\"?acedRestoreStatusBar$$YAXXZ\"");
int restore_bar(void)
{
    return 0;
}
