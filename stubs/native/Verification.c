/*
 * Stand-in for the Verification library (the licence server's client that SandSDKWrapper.ValidateLib
 * calls). There is no licence server here, so Api_Validate always refuses: it returns NOT_VALIDATED
 * and never writes the handshake reply, whatever code, setting or date it is given. ValidateLib then
 * finds no matching reply and reports "genuine dll not found!".
 */
#include <stddef.h>

#define NOT_VALIDATED (-1)

/* code: the registration code; codeOut: the device id on success; randCode: the caller's random
 * challenge; randCodeOut: the handshake reply. Both out buffers are left as empty strings. */
int Api_Validate(const char *code, char *codeOut, const char *randCode, char *randCodeOut)
{
    (void)code;
    (void)randCode;
    if (codeOut != NULL)
        codeOut[0] = '\0';
    if (randCodeOut != NULL)
        randCodeOut[0] = '\0';
    return NOT_VALIDATED;
}
