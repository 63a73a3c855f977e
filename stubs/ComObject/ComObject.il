// Stand-in plumbing for the outside products reached through COM (Redemption, Outlook): the base type that makes a
// stand-in's objects COM objects under Mono, so Marshal.ReleaseComObject and IsComObject accept them as they accept
// the real products' objects. It is an imported class (the import flag) with a Guid and a plain constructor, which
// C# cannot write: a C# [ComImport] class gets a runtime constructor that Mono cannot resolve.
// Creating an object of a class deriving from it calls ole32's CoCreateInstance, which the native stand-in library
// answers (stubs/native/ole32.c); the object's own members stay managed code.
.assembly extern mscorlib { .publickeytoken = (B7 7A 5C 56 19 34 E0 89) .ver 4:0:0:0 }
.assembly StandIn.ComObject { .ver 1:0:0:0 }
.module StandIn.ComObject.dll

.class public auto ansi import beforefieldinit StandIn.ComObject extends [mscorlib]System.Object
{
  .custom instance void [mscorlib]System.Runtime.InteropServices.GuidAttribute::.ctor(string) = { string('c7e62a26-4b07-428a-8f88-735b1a36a7a9') }

  .method public hidebysig specialname rtspecialname instance void .ctor() cil managed
  {
    ldarg.0
    call instance void [mscorlib]System.Object::.ctor()
    ret
  }
}
