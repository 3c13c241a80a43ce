/*
 * Declares an embedded COM interface, matched by its GUID, exposing two dispatch methods that take
 * an object marshalled as IUnknown.
 */
using System;
using System.Runtime.InteropServices;

namespace Redemption
{
    [ComImport]
    [Guid("D45B0772-5801-4E61-9CBA-84120557A4D7")]
    [TypeIdentifier]
    public interface IMAPIUtils
    {
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NamedProperty GetNamesFromIDs([In][MarshalAs(UnmanagedType.IUnknown)] object MAPIProp, [In] int PropTag);
        
        /// <summary>
        /// UseUnicode defaults to false when callers omit it.
        /// </summary>
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.Interface)]
        PropList HrGetPropList([In][MarshalAs(UnmanagedType.IUnknown)] object Obj, [In] bool UseUnicode = false);
    }
}
