/* Stand-in for the user32 calls of Privaro.WinForms when it runs under Mono (not on Windows),
 * mapped by <dllmap> in Privaro.WinForms.dll.config. This platform has no window menu:
 * GetSystemMenu answers none, and the menu calls find nothing to do; there is no active window. */
int GetSystemMenu(int window, int revert) { (void)window; (void)revert; return 0; }
int GetMenuItemCount(int menu) { (void)menu; return -1; }
int DeleteMenu(int menu, int position, int flags) { (void)menu; (void)position; (void)flags; return 0; }
int DrawMenuBar(int window) { (void)window; return 0; }
void *GetActiveWindow(void) { return 0; }
