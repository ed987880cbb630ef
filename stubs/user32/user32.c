/*
 * Stand-in for Windows' user32.dll under Mono: only MessageBeep, which Document.Undo and
 * Document.Redo call when there is nothing to undo or redo. It rings the terminal bell (BEL on
 * standard error). Built as libuser32.so beside each exe and test assembly that loads galroBex.eDX;
 * Mono finds it there for "user32.dll".
 */
#include <unistd.h>

int MessageBeep(unsigned int type)
{
	(void)type;
	return write(2, "\a", 1) == 1;
}
