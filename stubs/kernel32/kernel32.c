/* Stand-in for the two kernel32.dll calls of utils/Debuger (Mono maps kernel32.dll here through
   the dllmap in App.config). The process already writes to its terminal, so both report success. */
int AllocConsole(void) { return 1; }
int FreeConsole(void) { return 1; }
