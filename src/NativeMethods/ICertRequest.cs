/*
 * Declares long-backed enums of numeric constants for input, output, disposition and configuration
 * values. For input, the low byte holds the encoding and the second byte the format, so the two
 * can be combined, e.g. CR_IN_BASE64 | CR_IN_PKCS10 = 0x101. Several names share a value:
 * CR_IN_ENCODEANY and CR_IN_ENCODEMASK are both 0xff, and CR_IN_FORMATANY equals
 * CR_IN_BASE64HEADER at 0.
 */
namespace Allemex.NativeMethods {
    public enum CRIN : long {
        CR_IN_BASE64HEADER = 0,
        CR_IN_BASE64 = 0x1,
        CR_IN_BINARY = 0x2,
        CR_IN_ENCODEANY = 0xff,
        CR_IN_ENCODEMASK = 0xff,
        CR_IN_FORMATANY = 0,
        CR_IN_PKCS10 = 0x100,
        CR_IN_KEYGEN = 0x200,
        CR_IN_PKCS7 = 0x300,
        CR_IN_FORMATMASK = 0xff00,
        CR_IN_RPC = 0x00020000
    }

    public enum CROut : long {
        CR_OUT_BASE64HEADER = 0,
        CR_OUT_BASE64 = 0x1,
        CR_OUT_BINARY = 0x2,
        CR_OUT_ENCODEMASK = 0xff,
        CR_OUT_CHAIN = 0x100,
        CR_OUT_DELTACRL = 0x200
    }

    public enum CRDisp : long {
        CR_DISP_INCOMPLETE = 0,
        CR_DISP_ERROR = 0x1,
        CR_DISP_DENIED = 0x2,
        CR_DISP_ISSUED = 0x3,
        CR_DISP_ISSUED_OUT_OF_BAND = 0x4,
        CR_DISP_UNDER_SUBMISSION = 0x5,
        CR_DISP_REVOKED = 0x6
    }

    public enum CCConfig : long {
        CC_DEFAULTCONFIG = 0L,
        CC_UIPICKCONFIG = 0x1L,
        CC_FIRSTCONFIG = 0x2L
    }
}
