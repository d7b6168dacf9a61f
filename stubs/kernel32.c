/*
 * Stand-in for Windows' kernel32.dll, built as libkernel32.so so that Mono finds it for
 * [DllImport("kernel32.dll")] on Linux. It holds only SetLastError, which CursorSchemes calls to
 * clear the last error before each load.
 *
 * The thread's last error is errno here: for a DllImport with SetLastError=true, Mono on Linux
 * keeps errno as it stands when the call returns, and Marshal.GetLastWin32Error gives it back.
 */
#include <errno.h>
#include <stdint.h>

void SetLastError(uint32_t code) { errno = (int)code; }
