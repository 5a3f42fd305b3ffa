using System;
using System.Collections.Generic;
using System.Reflection;
using System.Dynamic;
using System.Management.Instrumentation;
using System.Reflection.Emit;
using System.Web;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading;

namespace ae.a
{
    internal sealed partial class ya
    {
        private static bool a
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Emulates a few calls whose result depends on the calling context or on how nullable
        /// values are represented. It returns true when it has written the result into c, and false
        /// when the caller should do a real invocation. Here a nullable value is held either as its
        /// boxed underlying value or as null.
        /// </summary>
        private bool hWh2NTO1ejGuDXvrt1X(MethodBase a, object b, ref object c, object[] d)
        {
            Type declaringType = a.DeclaringType;
            if (declaringType == null)
            {
                return false;
            }
            if (oa.lTSFT980ARm2n(declaringType))
            {
                if (string.Equals(a.Name, "get_HasValue", StringComparison.Ordinal))
                {
                    // A nullable has a value exactly when its boxed form is non-null.
                    c = (b != null);
                }
                else if (string.Equals(a.Name, "get_Value", StringComparison.Ordinal))
                {
                    if (b == null)
                    {
                        // Reading Value on an empty nullable throws InvalidOperationException, the
                        // same as a real Nullable<T>.Value.
                        bool? missingValue = default(bool?);
                        return missingValue.Value;
                    }
                    c = b;
                }
                else if (a.Name.Equals("GetValueOrDefault", StringComparison.Ordinal))
                {
                    if (b == null)
                    {
                        c = Activator.CreateInstance(Nullable.GetUnderlyingType(a.DeclaringType));
                    }
                    else
                    {
                        c = b;
                    }
                }
                else
                {
                    // Any other instance member called on an empty nullable yields null and is
                    // treated as handled. A call on a non-null value, or a static call, falls
                    // through to a real invocation.
                    if (b == null && !a.IsStatic)
                    {
                        c = null;
                        return true;
                    }
                    return false;
                }
                return true;
            }
            if (declaringType == ya.s)
            {
                if (a.Name.Equals("GetExecutingAssembly", StringComparison.Ordinal))
                {
                    c = oa.e;
                    return true;
                }
                // The calling assembly is the first Assembly found in this.l. If there is none,
                // the method falls through and returns false.
                if (this.l != null && a.Name == "GetCallingAssembly")
                {
                    Assembly assembly = null;
                    object[] array = this.l;
                    for (int i = 0; i < array.Length; i++)
                    {
                        object obj = array[i];
                        assembly = (obj as Assembly);
                        if (assembly != null)
                        {
                            c = assembly;
                            return true;
                        }
                    }
                }
            }
            else if (declaringType == ya.ql)
            {
                if (a.Name == "GetCurrentMethod")
                {
                    // The current method is the first MethodBase in this.l. If there is none, the
                    // interpreter's own current method is returned instead.
                    if (this.l != null)
                    {
                        MethodBase methodBase = null;
                        object[] array = this.l;
                        for (int i = 0; i < array.Length; i++)
                        {
                            object obj = array[i];
                            methodBase = (obj as MethodBase);
                            if (methodBase != null)
                            {
                                c = methodBase;
                                return true;
                            }
                        }
                    }
                    c = MethodBase.GetCurrentMethod();
                    return true;
                }
            }
            else if (declaringType.IsArray && declaringType.GetArrayRank() >= 2)
            {
                return CMWxgwW1LCvXM8W8w(a, b, ref c, d);
            }
            return false;
        }

        /// <summary>
        /// Builds the text of a transparency access failure. The assembly named in the message is
        /// this interpreter's own, not the target's.
        /// </summary>
        private static string ZOQEYS5hmvsG1ZaAkd(string a, string b)
        {
            string fullName = typeof(ya).Assembly.FullName;
            return string.Format("Attempt by {0} to access {1} failed.", a, b) + Environment.NewLine + Environment.NewLine + string.Format("Assembly '{0}' is marked with the AllowPartiallyTrustedCallersAttribute, and uses the level 2 security transparency model. ", fullName) + "Level 2 transparency causes all methods in AllowPartiallyTrustedCallers assemblies to become security transparent by default, which may be the cause of this exception.";
        }

        private void HGCfu0WxsLzgdoPx8a1l3(H a)
        {
            H h = this.bHj7PT06YDS();
            H left = this.bHj7PT06YDS();
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = (VkNKKkQsuY1f4L3AQi8rRPY9bmyS(left, h) ? 1 : 0)
            });
        }

        /// <summary>
        /// Converts the popped value to uint, always with overflow checking, and pushes it as an
        /// int carrying the same bits. For example, an R holding 4294967295 becomes a Q holding -1.
        /// </summary>
        private void WI8U6HkEbTyTX7lmAERkfjvW6(H a)
        {
            H h = this.bHj7PT06YDS();
            int num = h.b;
            uint value;
            if (num != 7)
            {
                if (num != 11)
                {
                    if (num != 17)
                    {
                        if (num != 24)
                        {
                            throw new InvalidOperationException();
                        }
                        value = checked((uint)Convert.ToUInt64(((L)h).a));
                    }
                    else
                    {
                        value = checked((uint)((M)h).a);
                    }
                }
                else
                {
                    // The long is reinterpreted as ulong first, so negative values exceed the uint
                    // range and throw.
                    value = checked((uint)(ulong)((R)h).a);
                }
            }
            else
            {
                // A negative Q throws here, because the checked cast rejects values below zero.
                value = checked((uint)((Q)h).a);
            }
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = (int)value
            });
        }

        private void unhrs08Mus5xo5f8WCw0SE9Pro(H a)
        {
            throw new NotSupportedException("Initblk not supported.");
        }

        private static Exception k6yFIyM1otJTLq1kpruLGo(string a, string b)
        {
            return new FieldAccessException(ya.ZOQEYS5hmvsG1ZaAkd(string.Format("security transparent method '{0}'", a), string.Format("security critical field '{0}'", b)));
        }

        /// <summary>
        /// Always includes both public and non-public members. The a flag picks static members
        /// instead of instance members.
        /// </summary>
        private static BindingFlags TuBlcJRk9ejS(bool a)
        {
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic;
            if (a)
            {
                bindingFlags |= BindingFlags.Static;
            }
            else
            {
                bindingFlags |= BindingFlags.Instance;
            }
            return bindingFlags;
        }

        private void SIE90jPvUvg8zbSxZ91IeXMPjeSJIS(H a)
        {
            this.aOKeATdferYW6a042(typeof(long));
        }

        /// <summary>
        /// Subtraction. The c flag selects overflow checking and the d flag selects unsigned
        /// arithmetic. Operands tagged 7 are read as Q, those tagged 11 as R, and those tagged 17
        /// as M. A tag-24 value is first turned into R or Q according to its enum's underlying
        /// type, then the method recurses. A pairing not listed here throws
        /// InvalidOperationException.
        /// </summary>
        private H lCLDyFxfhkEGB7mvpnEZWR(H a, H b, bool c, bool d)
        {
            if (a.b == 7)
            {
                if (b.b == 7)
                {
                    if (!d)
                    {
                        int num;
                        if (c)
                        {
                            num = checked(((Q)a).a - ((Q)b).a);
                        }
                        else
                        {
                            num = ((Q)a).a - ((Q)b).a;
                        }
                        return new Q
                        {
                            a = num
                        };
                    }
                    // Unsigned mode reinterprets the bits. For example, 1 minus 2 gives
                    // 0xFFFFFFFF, which is stored back as -1; in checked mode the same input
                    // throws OverflowException.
                    uint left = (uint)((Q)a).a;
                    uint right = (uint)((Q)b).a;
                    uint num2;
                    if (c)
                    {
                        num2 = checked(left - right);
                    }
                    else
                    {
                        num2 = left - right;
                    }
                    return new Q
                    {
                        a = (int)num2
                    };
                }
                else
                {
                    // A Q paired with an R is widened to long, so the work is done in 64 bits.
                    if (b.b == 11)
                    {
                        return this.cggpIQLUSHDEJ8diiV4EtwcE(new R
                        {
                            a = (long)((Q)a).a
                        }, b, c, d);
                    }
                    if (b.b == 24)
                    {
                        Type underlyingType = Enum.GetUnderlyingType(b.a.GetType());
                        // Only enums backed by long or ulong need 64 bits. Every other enum fits
                        // in an int. Convert.ToInt64 on a ulong enum above long.MaxValue throws
                        // OverflowException.
                        if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                        {
                            return this.cggpIQLUSHDEJ8diiV4EtwcE(new R
                            {
                                a = (long)((Q)a).a
                            }, new R
                            {
                                a = Convert.ToInt64(b.a)
                            }, c, d);
                        }
                        return this.lCLDyFxfhkEGB7mvpnEZWR(a, new Q
                        {
                            a = Convert.ToInt32(b.a)
                        }, c, d);
                    }
                }
            }
            if (a.b == 11)
            {
                if (b.b == 11)
                {
                    return this.cggpIQLUSHDEJ8diiV4EtwcE(a, b, c, d);
                }
                if (b.b == 7)
                {
                    H left = a;
                    R right = new R();
                    right.a = (long)((Q)b).a;
                    return this.cggpIQLUSHDEJ8diiV4EtwcE(left, right, c, d);
                }
                if (b.b == 24)
                {
                    Type underlyingType = Enum.GetUnderlyingType(b.a.GetType());
                    if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                    {
                        H left = a;
                        R right = new R();
                        right.a = Convert.ToInt64(b.a);
                        return this.cggpIQLUSHDEJ8diiV4EtwcE(left, right, c, d);
                    }
                    H left2 = a;
                    Q right2 = new Q();
                    right2.a = Convert.ToInt32(b.a);
                    return this.cggpIQLUSHDEJ8diiV4EtwcE(left2, right2, c, d);
                }
            }
            // M operands ignore both the checked flag and the unsigned flag.
            if (a.b == 17 && b.b == 17)
            {
                M m = new M();
                m.a = ((M)a).a - ((M)b).a;
                return m;
            }
            if (a.b == 24)
            {
                Type underlyingType = Enum.GetUnderlyingType(a.a.GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
                    R left = new R();
                    left.a = Convert.ToInt64(a.a);
                    return this.lCLDyFxfhkEGB7mvpnEZWR(left, b, c, d);
                }
                Q left3 = new Q();
                left3.a = Convert.ToInt32(a.a);
                return this.lCLDyFxfhkEGB7mvpnEZWR(left3, b, c, d);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private void eoses2p1hiT8lkKTRPydIjn()
        {
            o4um8EuQ9XyJYp8n3itvnqD<ae.a.i>(this.D, ya.aq.b ?? (ya.aq.b = new Comparison<ae.a.i>(ya.aq.a.DOCcaJPlyBjkr3HXc6pH)));
        }

        private void Vr11yCSeckg4BU0(H a)
        {
            H h = this.bHj7PT06YDS();
            H left = this.bHj7PT06YDS();
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = (yQPCy8CU7l72H4y(left, h) ? 1 : 0)
            });
        }

        private static Exception HARFPowlxE7RZtq(string a, string b)
        {
            return new TypeLoadException(ZOQEYS5hmvsG1ZaAkd(string.Format("security transparent method '{0}'", a), string.Format("security critical type '{0}'", b)));
        }

        /// <summary>
        /// Pushes the marshalled (unmanaged) size of the resolved type, which can differ from its
        /// managed size. Marshal.SizeOf throws for generic types.
        /// </summary>
        private void Ko2c19dGw1OJIOT9zKyd4DsEztuVwT(H a)
        {
            int num = (int)((Q)a).a;
            Type type = hcBY7IMY2DoVtfq0VtjxkYs(num, true);
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = Marshal.SizeOf(type)
            });
        }

        /// <summary>
        /// Double-checked initialisation: the flag is checked before and after taking the lock, so
        /// the one-time setup runs once even when threads race. The flag is set last, so other
        /// threads never see it true before setup finishes.
        /// </summary>
        private void r5wsvOEUcCRq()
        {
            if (!this.E.a)
            {
                n obj = this.E;
                System.Threading.Monitor.Enter(obj);
                try
                {
                    if (!this.E.a)
                    {
                        this.t = ycOXAGUBqwOlpYotvi03r();
                        JUMpy2CBOeRbrAIvzcfWnfr();
                        this.E.a = true;
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
            // this.t is filled in again outside the lock whenever it is null, including after
            // initialisation has already finished.
            if (this.t == null)
            {
                this.t = ycOXAGUBqwOlpYotvi03r();
            }
        }

        private void lPKBGWeh3Np3lSAVKW8jvT6si(H a)
        {
            this.if9JIwZX9XYthG1Z4itpNTFfoF(a);
        }

        /// <summary>
        /// Addition on two R operands. The d flag reinterprets both as ulong. For example, -1 plus
        /// 1 is 0 unchecked, but throws OverflowException when checked, because -1 reads as
        /// ulong.MaxValue.
        /// </summary>
        private static H uBf3x4EFaMvSAVthrmRABk0mX9X(H a, H b, bool c, bool d)
        {
            long value;
            if (!d)
            {
                long left;
                if (c)
                {
                    left = checked(((R)a).a + ((R)b).a);
                }
                else
                {
                    left = ((R)a).a + ((R)b).a;
                }
                value = left;
            }
            else
            {
                ulong left = (ulong)((R)a).a;
                ulong right = (ulong)((R)b).a;
                ulong num;
                if (c)
                {
                    num = checked(left + right);
                }
                else
                {
                    num = left + right;
                }
                value = (long)num;
            }
            return new R
            {
                a = value
            };
        }

        /// <summary>
        /// Conversion to sbyte. The a flag selects overflow checking. Without it, the value is
        /// truncated to its low 8 bits; for example, 200 becomes -56. The result is widened back to
        /// int when pushed.
        /// </summary>
        private void P6ADEy6EbjyEpdMf(bool a)
        {
            H h = this.bHj7PT06YDS();
            int num = h.b;
            sbyte value;
            if (num != 7)
            {
                if (num != 11)
                {
                    if (num != 17)
                    {
                        if (num != 24)
                        {
                            throw new InvalidOperationException();
                        }
                        if (a)
                        {
                            value = checked((sbyte)Convert.ToUInt64(((L)h).a));
                        }
                        else
                        {
                            value = (sbyte)Convert.ToUInt64(((L)h).a);
                        }
                    }
                    else if (a)
                    {
                        value = checked((sbyte)((M)h).a);
                    }
                    else
                    {
                        value = (sbyte)((M)h).a;
                    }
                }
                else if (a)
                {
                    value = checked((sbyte)((R)h).a);
                }
                else
                {
                    value = (sbyte)((R)h).a;
                }
            }
            else if (a)
            {
                value = checked((sbyte)((Q)h).a);
            }
            else
            {
                value = (sbyte)((Q)h).a;
            }
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = value
            });
        }

        private void c4w9CO3tEEfT9fndIl(H a)
        {
            this.TjGpTrDHgcy5();
        }

        private void uLF3dAj73E8Wfplult232mAEJpt(H a)
        {
            O o = (O)a;
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new da
            {
                a = this.qh[(int)o.a]
            });
        }

        private void Wt5b6nZD6o1K(H a)
        {
            int num = (int)((Q)a).a;
            Type type = hcBY7IMY2DoVtfq0VtjxkYs(num, true);
            H h = Z.mK0e2NzsDn8uXaCNejGHa(this.bHj7PT06YDS().a, type);
            h.c = type;
            this.lPKBGWeh3Np3lSAVKW8jvT6si(h);
        }

        private static ae.a.i c0i4CKb3lEHtQ84Fuge(ra a)
        {
            return new ae.a.i
            {
                b = a.GtILFuOXYWbVgJ1dfReY0sRDvUikGX(),
                a = a.a6LxVCLqXtsYoxGCtkt7(),
                d = a.BxIpSvkVFsG8RS1uYf8LJ(),
                c = a.BxIpSvkVFsG8RS1uYf8LJ(),
                f = a.BxIpSvkVFsG8RS1uYf8LJ(),
                e = a.BxIpSvkVFsG8RS1uYf8LJ()
            };
        }

        /// <summary>
        /// Checked conversion to int. The source is first treated as unsigned, so a Q of -1 becomes
        /// 4294967295 and throws, and a negative R throws too.
        /// </summary>
        private void Vj8yFD3m8l2TCemRrXY(H a)
        {
            H h = this.bHj7PT06YDS();
            int num = h.b;
            int value;
            if (num != 7)
            {
                if (num != 11)
                {
                    if (num != 17)
                    {
                        if (num != 24)
                        {
                            throw new InvalidOperationException();
                        }
                        // Convert.ToUInt64 throws OverflowException for enums whose value is
                        // negative.
                        value = checked((int)Convert.ToUInt64(((L)h).a));
                    }
                    else
                    {
                        value = checked((int)((M)h).a);
                    }
                }
                else
                {
                    value = checked((int)(ulong)((R)h).a);
                }
            }
            else
            {
                value = checked((int)(uint)((Q)h).a);
            }
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = value
            });
        }

        /// <summary>
        /// Wraps incoming invocation arguments in interpreter values, one for each declared
        /// parameter. The array a must hold at least as many entries as this.qi.b.
        /// </summary>
        private H[] CCYCAfMgUscV(object[] a)
        {
            object obj = null;
            G[] barg = this.qi.b;
            int num = barg.Length;
            H[] array = new H[num];
            for (int i = 0; i < num; i++)
            {
                obj = a[i];
                Type type = hcBY7IMY2DoVtfq0VtjxkYs(barg[i].a, false);
                Type newType = null;
                Type elementType = la.gfxUIxLPZWdCh4KJH(type);
                // For the element types matched here, the declared parameter type is kept instead
                // of the runtime type of the argument.
                if (elementType == oa.a || oa.lTSFT980ARm2n(elementType))
                {
                    newType = type;
                }
                else
                {
                    newType = ((obj != null) ? obj.GetType() : type);
                }
                // Throws only when the argument fits neither the declared type nor, for by-ref
                // parameters, its element type.
                if (obj != null && !type.IsAssignableFrom(newType) && type.IsByRef && !type.GetElementType().IsAssignableFrom(newType))
                {
                    throw new ArgumentException(string.Format("Object of type {0} cannot be converted to type {1}.", newType, type));
                }
                array[i] = Z.mK0e2NzsDn8uXaCNejGHa(obj, newType);
            }
            // When the flag is unset and the declaring type is a value type, slot 0 is boxed into
            // a reference holder so that changes reach the receiver.
            if (!this.qi.g && hcBY7IMY2DoVtfq0VtjxkYs(this.qi.d, false).IsValueType)
            {
                array[0] = new da{ a = array[0]};
            }
            for (int j = 0; j < num; j++)
            {
                // By-ref parameters are wrapped in a da so that writes flow back. A slot may
                // already be wrapped by the receiver step above.
                if (barg[j].b)
                {
                    array[j] = new da{ a = array[j]};
                }
            }
            return array;
        }

        private void FB4MMeVDhmXXUQKsS13fkc(H a)
        {
            H h = this.bHj7PT06YDS();
            H left = this.bHj7PT06YDS();
            this.lPKBGWeh3Np3lSAVKW8jvT6si(this.fnKLKSQHP6m166qaozVfhtHU8(left, h, true, true));
        }

        private void jTO5E3PaSaZTcpXSc7q9KIRms3(H a)
        {
            H h = this.bHj7PT06YDS();
            H left = this.bHj7PT06YDS();
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = (zOxyJgiwEmxzARibjvuc(left, h) ? 1 : 0)
            });
        }

        /// <summary>
        /// Builds or reuses a DynamicMethod stub that calls the given method or constructor
        /// directly. Stubs are cached per MethodBase in the shared dictionary, so the whole
        /// lookup-or-build runs under its lock; without it, two threads could both emit and then
        /// both Add, and the second Add would throw on the duplicate key.
        /// </summary>
        private MethodBase I4syf4YshsLUoJdJI4V(MethodBase a, bool b)
        {
            Dictionary<MethodBase, DynamicMethod> dictionary = ya.m;
            object obj;
            Monitor.Enter(obj = dictionary);
            MethodBase result;
            try
            {
                DynamicMethod dynamicMethod;
                if (ya.m.TryGetValue(a, out dynamicMethod))
                {
                    result = dynamicMethod;
                }
                else
                {
                    string name = string.Empty;
                    MethodInfo methodInfo = a as MethodInfo;
                    Type returnType;
                    if (methodInfo != null)
                    {
                        returnType = methodInfo.ReturnType;
                    }
                    else
                    {
                        returnType = ya.A;
                    }
                    ParameterInfo[] parameters = a.GetParameters();
                    Type[] array;
                    if (a.IsStatic)
                    {
                        array = new Type[parameters.Length];
                        for (int i = 0; i < parameters.Length; i++)
                        {
                            array[i] = parameters[i].ParameterType;
                        }
                    }
                    else
                    {
                        // Instance methods take the receiver as an extra first parameter. With
                        // three declared parameters the stub takes four arguments, receiver first.
                        array = new Type[parameters.Length + 1];
                        Type type = a.DeclaringType;
                        // A value-type receiver is passed by reference so the call works on the
                        // caller's storage rather than a boxed copy. The virtual-call flag is also
                        // cleared, so a struct receiver always gets a plain call.
                        if (type.IsValueType)
                        {
                            type = type.MakeByRefType();
                            b = false;
                        }
                        array[0] = type;
                        for (int j = 0; j < parameters.Length; j++)
                        {
                            array[j + 1] = parameters[j].ParameterType;
                        }
                    }
                    if (dynamicMethod == null)
                    {
                        // The stub is owned by the type resolved from this.qi.d, and visibility
                        // checks are skipped. That lets the stub reach non-public members.
                        dynamicMethod = new DynamicMethod(name, returnType, array, hcBY7IMY2DoVtfq0VtjxkYs(this.qi.d, true), true);
                    }
                    ILGenerator iLGenerator = dynamicMethod.GetILGenerator();
                    // Every stub argument is pushed in order and passed straight through, so the
                    // stub's signature must match the target's parameters exactly, plus the
                    // receiver.
                    for (int k = 0; k < array.Length; k++)
                    {
                        iLGenerator.Emit(OpCodes.Ldarg, k);
                    }
                    ConstructorInfo constructorInfo = a as ConstructorInfo;
                    if (constructorInfo != null)
                    {
                        iLGenerator.Emit(b ? OpCodes.Callvirt : OpCodes.Call, constructorInfo);
                    }
                    else
                    {
                        iLGenerator.Emit(b ? OpCodes.Callvirt : OpCodes.Call, (MethodInfo)a);
                    }
                    iLGenerator.Emit(OpCodes.Ret);
                    // The stub is added to the cache only after Ret has been emitted, so a cached
                    // stub is always complete.
                    ya.m.Add(a, dynamicMethod);
                    result = dynamicMethod;
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return result;
        }

        private void YiCYsvyuF62UNptJnI41WD8ovsHk8(H a)
        {
            int num = (int)((Q)a).a;
            FieldInfo fieldInfo = this.f7Nqxc0BvY6w6gKEPOAaG5rO(num);
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new ga(fieldInfo, null));
        }

        /// <summary>
        /// Remainder, with the same operand promotion as subtraction. The c flag selects unsigned.
        /// A zero divisor throws DivideByZeroException. The signed int case with int.MinValue % -1
        /// throws OverflowException, a language rule.
        /// </summary>
        private H aIjpDxiK1MoB13yYxPZ(H a, H b, bool c)
        {
            if (a.b == 7)
            {
                if (b.b == 7)
                {
                    if (!c)
                    {
                        int num = ((Q)a).a;
                        int num2 = ((Q)b).a;
                        return new Q
                        {
                            a = num % num2
                        };
                    }
                    // Unsigned remainder reinterprets the bits. For example, -1 % 10 becomes
                    // 4294967295 % 10, which is 5.
                    uint left = (uint)((Q)a).a;
                    uint right = (uint)((Q)b).a;
                    return new Q
                    {
                        a = (int)(left % right)
                    };
                }
                else
                {
                    if (b.b == 11)
                    {
                        return this.cUrA1UJn7H7d(new R
                        {
                            a = (long)((Q)a).a
                        }, b, c);
                    }
                    if (b.b == 24)
                    {
                        Type underlyingType = Enum.GetUnderlyingType(b.a.GetType());
                        if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                        {
                            return this.cUrA1UJn7H7d(new R
                            {
                                a = (long)((Q)a).a
                            }, new R
                            {
                                a = Convert.ToInt64(b.a)
                            }, c);
                        }
                        return this.aIjpDxiK1MoB13yYxPZ(a, new Q
                        {
                            a = Convert.ToInt32(b.a)
                        }, c);
                    }
                }
            }
            if (a.b == 11)
            {
                if (b.b == 11)
                {
                    return this.cUrA1UJn7H7d(a, b, c);
                }
                if (b.b == 7)
                {
                    H left = a;
                    R right = new R();
                    right.a = (long)((Q)b).a;
                    return this.cUrA1UJn7H7d(left, right, c);
                }
                if (b.b == 24)
                {
                    Type underlyingType = Enum.GetUnderlyingType(b.a.GetType());
                    if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                    {
                        H left = a;
                        R right = new R();
                        right.a = Convert.ToInt64(b.a);
                        return this.cUrA1UJn7H7d(left, right, c);
                    }
                    H left2 = a;
                    Q right2 = new Q();
                    right2.a = Convert.ToInt32(b.a);
                    return this.cUrA1UJn7H7d(left2, right2, c);
                }
            }
            if (a.b == 17 && b.b == 17)
            {
                M m = new M();
                m.a = ((M)a).a % ((M)b).a;
                return m;
            }
            if (a.b == 24)
            {
                Type underlyingType = Enum.GetUnderlyingType(a.a.GetType());
                if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
                {
                    return this.aIjpDxiK1MoB13yYxPZ(new R
                    {
                        a = Convert.ToInt64(a.a)
                    }, b, c);
                }
                return this.aIjpDxiK1MoB13yYxPZ(new Q
                {
                    a = Convert.ToInt32(a.a)
                }, b, c);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Releases the lock on ya.j only if the flag records that it was taken.
        /// </summary>
        private void aBNTvqOHykyzECPhKlV76K2(ref ya.ar a)
        {
            if (a.a)
            {
                Monitor.Exit(ya.j);
            }
        }

        private void fPZDJ723JpK9HEe(uint a)
        {
            this.v = new uint?(a);
        }

        private void fEC7vG5HoTQOvMmgVavCCKX8ycN(H a)
        {
            this.lPKBGWeh3Np3lSAVKW8jvT6si(this.qn[2].hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LebIrvkcgZYzM14Bxt3MHWE());
        }

        private static Exception uJCLlIk5mA9ueP(string a, string b)
        {
            return new MethodAccessException(ya.ZOQEYS5hmvsG1ZaAkd(string.Format("security transparent method '{0}'", a), string.Format("security critical method '{0}'", b)));
        }

        private void LTQJ7z4sJAIQ57UU4aK(H a)
        {
            this.pPLztl1QcTJbNwC7upkhdbPs(ya.qo);
        }

        /// <summary>
        /// Reads an operand of kind b from the stream. Kinds that share a case are read the same
        /// way. Kind 10 has no operand and gives null, and an unknown kind throws.
        /// </summary>
        private H kp67Io13vQABHYOa(ra a, int b)
        {
            switch (b)
            {
                case 0:
                case 8:
                    return new T
                    {
                        a = a.LbK4Wzh1cto2b6X0O94()
                    };
                case 1:
                    {
                        int num = a.a6LxVCLqXtsYoxGCtkt7();
                        Q[] array = new Q[num];
                        for (int i = 0; i < num; i++)
                        {
                            array[i] = new Q
                            {
                                a = a.a6LxVCLqXtsYoxGCtkt7()
                            };
                        }
                        return new I
                        {
                            a = array
                        };
                    }
                case 2:
                case 11:
                    return new Q
                    {
                        a = a.a6LxVCLqXtsYoxGCtkt7()
                    };
                case 3:
                case 4:
                    return new O
                    {
                        a = a.GtILFuOXYWbVgJ1dfReY0sRDvUikGX()
                    };
                case 5:
                    return new N
                    {
                        a = a.RquZZqXY7UNRB9Et3X8tbnidASX2()
                    };
                case 6:
                    return new M
                    {
                        a = a.xXf2KbDukqUEqueGJ()
                    };
                case 7:
                    return new R
                    {
                        a = a.vIpV0EhYvRgxNT4VnS5kbt3JN4guLC()
                    };
                case 9:
                    return new U
                    {
                        a = a.BxIpSvkVFsG8RS1uYf8LJ()
                    };
                case 10:
                    return null;
                case 12:
                    return new S
                    {
                        a = a.ZU7nyaPM4ahIvQyJNRXqsjp()
                    };
            }
            throw new Exception("Unknown operand type.");
        }

        private void OHevib8BcGPIsPSX7oEJxNuYMdHHwh(H a)
        {
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Q
            {
                a = 4
            });
        }

        private void Zw3FdzLFsXQ7Xbcck1Glmdare8FhUe(H a)
        {
            this.H9VlnnKfG8hypyJVe(true);
        }

        /// <summary>
        /// The value on top of the stack is the right operand. Tag-17 values use one comparer and
        /// all others use the other. The branch target is stored only when the comparison is false.
        /// </summary>
        private void XHV1nv3PtKf6YE9WQDEsdyn(H a)
        {
            H h = this.bHj7PT06YDS();
            H left = this.bHj7PT06YDS();
            bool flag;
            if (left.b == 17)
            {
                flag = !zOxyJgiwEmxzARibjvuc(left, h);
            }
            else
            {
                flag = !VkNKKkQsuY1f4L3AQi8rRPY9bmyS(left, h);
            }
            if (flag)
            {
                uint a2 = ((U)a).a;
                this.fPZDJ723JpK9HEe(a2);
            }
        }

        /// <summary>
        /// Writes value b through reference a. The kinds handled are tag 3 and tag 16 (typed
        /// holders), 12 (a wrapped value), 13 (a slot in qn) and 18 (a field). Any other kind
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void g8i4mrXbnnqk4v9zAYVkgINllaNoDt(ca a, H b)
        {
            switch (a.b)
            {
                case 3:
                    {
                        ea ea = (ea)a;
                        H h = Z.mK0e2NzsDn8uXaCNejGHa(b.a, ea.a);
                        ea.b = h.a;
                        return;
                    }
                case 12:
                    ((da)a).a.hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LeoJhygSCIoylCP(b);
                    return;
                case 13:
                    this.qn[((ha)a).a].hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LeoJhygSCIoylCP(b);
                    return;
                case 16:
                    {
                        ea ea = (ea)a;
                        H h = Z.mK0e2NzsDn8uXaCNejGHa(b.a, ea.a);
                        ea.b = h.a;
                        return;
                    }
                case 18:
                    {
                        ga ga = (ga)a;
                        FieldInfo b2 = ga.b;
                        H h = Z.mK0e2NzsDn8uXaCNejGHa(b.a, b2.FieldType);
                        // When the field belongs to a struct, SetValue changed only the boxed copy
                        // in ga.a. Writing that box back through the parent reference makes the
                        // change stick.
                        b2.SetValue(ga.a, h.a);
                        ca areference;
                        if ((areference = ga.c) != null && b2.DeclaringType.IsValueType)
                        {
                            this.g8i4mrXbnnqk4v9zAYVkgINllaNoDt(areference, Z.mK0e2NzsDn8uXaCNejGHa(ga.a, null));
                            return;
                        }
                        return;
                    }
            }
            throw new ArgumentOutOfRangeException();
        }

        private void O5KJp6SFLnbV3oE55d(H a)
        {
            this.PaNZj2FQwEyWsVcragbZWyMrr(true);
        }

        private static string Cvxms9ItbCADE1oa98op(MethodBase a)
        {
            Type declaringType = a.DeclaringType;
            ParameterInfo[] parameters = a.GetParameters();
            string[] array = new string[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo parameterInfo = parameters[i];
                array[i] = string.Format("{0} {1}", parameterInfo.ParameterType, parameterInfo.Name);
            }
            string text = string.Join(", ", array);
            return string.Format("{0}.{1}({2})", declaringType.FullName, a.Name, text);
        }

        /// <summary>
        /// Reads an instance field. A reference on the stack is first dereferenced, and a null
        /// target throws NullReferenceException, as a real field load would.
        /// </summary>
        private void oAnd8JFXNUgIieMwpHRm(H a)
        {
            int num = (int)((Q)a).a;
            FieldInfo fieldInfo = this.f7Nqxc0BvY6w6gKEPOAaG5rO(num);
            H h = this.bHj7PT06YDS();
            ca areference;
            if ((areference = (h as ca)) != null)
            {
                h = this.Z5hnrgMAZRX7jj(areference);
            }
            object a2 = h.a;
            if (a2 == null)
            {
                throw new NullReferenceException();
            }
            this.lPKBGWeh3Np3lSAVKW8jvT6si(Z.mK0e2NzsDn8uXaCNejGHa(fieldInfo.GetValue(a2), fieldInfo.FieldType));
        }

        /// <summary>
        /// Creates a default-initialised value for each entry in this.qi.a, typed by the type each
        /// entry resolves to.
        /// </summary>
        private H[] xsaQak0lIhulKtNsSf()
        {
            D[] barg = this.qi.a;
            int num = barg.Length;
            H[] array = new H[num];
            for (int i = 0; i < num; i++)
            {
                array[i] = Z.mK0e2NzsDn8uXaCNejGHa(null, hcBY7IMY2DoVtfq0VtjxkYs(barg[i].a, false));
            }
            return array;
        }

        private F a6hLwTLTB0XVD2GqVbig(ra a)
        {
            return new F
            {
                e = a.a6LxVCLqXtsYoxGCtkt7(),
                a = VEdGYIpJDgmzvqXPsp5D52B6G6(a),
                d = a.a6LxVCLqXtsYoxGCtkt7(),
                b = SCKBqojr4znbi0aW8v1ok(a),
                c = a.JRRJFLx1IDVLFbjOXYxP59EK7x6I(),
                f = a.GtILFuOXYWbVgJ1dfReY0sRDvUikGX()
            };
        }

        /// <summary>
        /// Conversion to UIntPtr. The a flag selects overflow checking, except for enums, which
        /// take the same path either way. On a 32-bit process the UIntPtr constructor throws for
        /// values above uint.MaxValue even when unchecked.
        /// </summary>
        private void TPjFsrBr0ELqpee5o9qxB0DUm(bool a)
        {
            H h = this.bHj7PT06YDS();
            int num = h.b;
            UIntPtr value;
            if (num != 7)
            {
                if (num != 11)
                {
                    if (num != 17)
                    {
                        if (num != 24)
                        {
                            throw new InvalidOperationException();
                        }
                        if (a)
                        {
                            value = new UIntPtr(Convert.ToUInt64(((L)h).a));
                        }
                        else
                        {
                            value = new UIntPtr(Convert.ToUInt64(((L)h).a));
                        }
                    }
                    else if (a)
                    {
                        value = new UIntPtr(checked((ulong)((M)h).a));
                    }
                    else
                    {
                        value = new UIntPtr((ulong)((M)h).a);
                    }
                }
                else if (a)
                {
                    value = new UIntPtr(checked((ulong)((R)h).a));
                }
                else
                {
                    value = new UIntPtr((ulong)((R)h).a);
                }
            }
            else if (a)
            {
                value = new UIntPtr(checked((uint)((Q)h).a));
            }
            else
            {
                value = new UIntPtr((uint)((Q)h).a);
            }
            this.lPKBGWeh3Np3lSAVKW8jvT6si(new Y
            {
                a = value
            });
        }
    }
}
