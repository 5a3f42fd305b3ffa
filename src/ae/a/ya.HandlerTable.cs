using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace ae.a
{
	internal sealed partial class ya
	{
		/// <summary>
		/// Builds a delegate that takes a receiver and an argument array and invokes the given
		/// method or constructor through generated IL. The delegate returns the converted result,
		/// or null for a target without a return value.
		/// </summary>
		private ya.d OwP1aLgOQPgdAIuOADO0oFsTJc(MethodBase method, bool useVirtualCall)
		{
			ILGenerator il;
			DynamicMethod dynamicMethod = null;
			// The variable was just set to null, so this branch always runs and every call builds
			// a new dynamic method.
			if (dynamicMethod == null)
			{
				// The empty name and skipVisibility true let the generated body call members that
				// are not publicly accessible from this module.
				dynamicMethod = new DynamicMethod(string.Empty, oa.a, new Type[]
				{
					oa.a,
					ya.k
				}, typeof(ya).Module, true);
			}
			il = dynamicMethod.GetILGenerator();
			ParameterInfo[] parameters = method.GetParameters();
			Type[] parameterTypes = new Type[parameters.Length];
			bool hasByRef = false;
			// By-ref parameter types are stripped to their element type so the locals can hold the
			// value itself. The flag records that a copy-back step is needed.
			for (int i = 0; i < parameters.Length; i++)
			{
				Type parameterType = parameters[i].ParameterType;
				if (parameterType.IsByRef)
				{
					hasByRef = true;
					parameterType = parameterType.GetElementType();
				}
				parameterTypes[i] = parameterType;
			}
			LocalBuilder[] locals = new LocalBuilder[parameterTypes.Length];
			if (locals.Length != 0)
			{
				// Locals are zero-initialised whenever any exist, so a by-ref local the callee
				// never writes still holds a defined value when it is copied back.
				dynamicMethod.InitLocals = true;
			}
			for (int i = 0; i < parameterTypes.Length; i++)
			{
				locals[i] = il.DeclareLocal(parameterTypes[i]);
			}
			// Each array element is unpacked into a typed local before the call. Element i always
			// feeds parameter i, so the array must have at least as many elements as the target
			// has parameters.
			for (int i = 0; i < parameterTypes.Length; i++)
			{
				il.Emit(OpCodes.Ldarg_1);
				mSN3f6b5QaGhWrUICOZdSt7E(il, i);
				il.Emit(OpCodes.Ldelem_Ref);
				PhtzJyZKmQp5q6aLCWqfpO1(il, parameterTypes[i]);
				il.Emit(OpCodes.Stloc, locals[i]);
			}
			if (hasByRef)
			{
				// The try block lets the finally below copy by-ref locals back into the argument
				// array even when the target throws, so the caller still sees partial out/ref
				// writes.
				il.BeginExceptionBlock();
			}
			if (!method.IsStatic && !method.IsConstructor)
			{
				il.Emit(OpCodes.Ldarg_0);
				Type declaringType = method.DeclaringType;
				// A value-type receiver is unboxed to a managed pointer, which suits only a direct
				// call. Virtual dispatch is therefore turned off for it, whatever the caller asked
				// for.
				if (declaringType.IsValueType)
				{
					il.Emit(OpCodes.Unbox, declaringType);
					useVirtualCall = false;
				}
				else
				{
					mAyoWxGTxI77g7dKe(il, declaringType);
				}
			}
			for (int i = 0; i < parameterTypes.Length; i++)
			{
				if (parameters[i].ParameterType.IsByRef)
				{
					// By-ref parameters receive the address of their local, so the callee writes
					// into that local. The finally block later copies the local back into the
					// array.
					il.Emit(OpCodes.Ldloca_S, locals[i]);
				}
				else
				{
					il.Emit(OpCodes.Ldloc, locals[i]);
				}
			}
			if (method.IsConstructor)
			{
				// Constructors take no receiver. Newobj consumes only the loaded arguments and
				// pushes the new instance, which is then converted to the delegate's return form.
				il.Emit(OpCodes.Newobj, (ConstructorInfo)method);
				AW26KrVodXIJeu5BOdT(il, method.DeclaringType);
			}
			else
			{
				MethodInfo methodInfo = (MethodInfo)method;
				// Static methods always use Call. Instance methods use Callvirt only when
				// requested and the receiver is not a value type.
				if (!useVirtualCall || method.IsStatic)
				{
					il.EmitCall(OpCodes.Call, methodInfo, null);
				}
				else
				{
					il.EmitCall(OpCodes.Callvirt, methodInfo, null);
				}
				// A target without a return value still has to leave something for Ret, so null is
				// pushed.
				if (methodInfo.ReturnType == ya.A)
				{
					il.Emit(OpCodes.Ldnull);
				}
				else
				{
					AW26KrVodXIJeu5BOdT(il, methodInfo.ReturnType);
				}
			}
			if (hasByRef)
			{
				// The result goes into a local because leaving a protected block empties the
				// evaluation stack. It is reloaded only after EndExceptionBlock.
				LocalBuilder result = il.DeclareLocal(oa.a);
				il.Emit(OpCodes.Stloc, result);
				il.BeginFinallyBlock();
				for (int i = 0; i < parameterTypes.Length; i++)
				{
					if (parameters[i].ParameterType.IsByRef)
					{
						il.Emit(OpCodes.Ldarg_1);
						mSN3f6b5QaGhWrUICOZdSt7E(il, i);
						il.Emit(OpCodes.Ldloc, locals[i]);
						// Stelem_Ref needs a reference. Value types and generic-parameter types
						// are boxed first, and reference types are stored as they are.
						if (locals[i].LocalType.IsValueType || la.OGfjYaNjATM9XUHSrvh(locals[i].LocalType).IsGenericParameter)
						{
							il.Emit(OpCodes.Box, locals[i].LocalType);
						}
						il.Emit(OpCodes.Stelem_Ref);
					}
				}
				il.EndExceptionBlock();
				il.Emit(OpCodes.Ldloc, result);
			}
			il.Emit(OpCodes.Ret);
			return (ya.d)dynamicMethod.CreateDelegate(typeof(ya.d));
		}
		private void ERDWjVM9KJ6R3sGzcANS(H instruction)
		{
			if9JIwZX9XYthG1Z4itpNTFfoF(qn[0].hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LebIrvkcgZYzM14Bxt3MHWE());
		}
		/// <summary>
		/// Evaluates the unsigned greater-than compare on two stack values. The kind code of the
		/// left operand picks how both payloads are read.
		/// </summary>
		private static bool zOxyJgiwEmxzARibjvuc(H left, H right)
		{
			bool result = false;
			int kind = left.b;
			switch (kind)
			{
			case 7:
				// Both operands are reinterpreted as unsigned. For example, -1 compared with 1
				// becomes 4294967295 > 1, which is true.
				result = (uint)((Q)(object)left).a > (uint)((Q)(object)right).a;
				break;
			case 11:
				// The same unsigned reinterpretation applies at 64 bits. For example, -1L becomes
				// 18446744073709551615 and is greater than any non-negative value.
				result = (ulong)((R)(object)left).a > (ulong)((R)(object)right).a;
				break;
			case 17:
				double leftValue = ((M)(object)left).a;
				double rightValue = ((M)(object)right).a;
				// NaN on either side yields true. This is the unordered rule of the unsigned
				// greater-than compare, so cgt.un on floats is not the same as a plain ">".
				result = (leftValue > rightValue || double.IsNaN(leftValue) || double.IsNaN(rightValue));
				break;
			case 14:
				// A right operand of kind 4 with a null payload is compared as a zero pointer. For
				// native pointers, the unsigned greater-than can then only mean "not zero".
				if (right.b == 4 && right.a == null)
				{
					result = (((X)(object)left).a != IntPtr.Zero);
				}
				else
				{
					// Two native ints are compared only for inequality, not by magnitude.
					result = (((X)(object)left).a != ((X)(object)right).a);
				}
				break;
			case 8:
				if (right.b == 4 && right.a == null)
				{
					result = (((Y)(object)left).a != UIntPtr.Zero);
				}
				else
				{
					result = (((Y)(object)left).a != ((Y)(object)right).a);
				}
				break;
			case 4:
				result = !(((ba)(object)left).a == ((ba)(object)right).a);
				break;
			case 20:
				// Anything compared against a null of kind 4 counts as greater, without inspecting
				// the left payload.
				if (right.b == 4 && right.a == null)
				{
					result = true;
				}
				else
				{
					result = !(((ka)(object)left).a == ((ka)(object)right).a);
				}
				break;
			case 24:
			{
				long leftLong = Convert.ToInt64((object)((L)(object)left).a);
				long rightLong;
				// A kind 7 right operand is read directly as its 32-bit value and widened to long.
				// Any other right operand goes through Convert.ToInt64, which throws if the value
				// cannot be converted.
				if (right.b == 7)
				{
					rightLong = ((Q)(object)right).a;
				}
				else
				{
					rightLong = Convert.ToInt64((object)((L)(object)right).a);
				}
				result = (leftLong > rightLong);
				break;
			}
			default:
				// Every kind not listed falls back to inequality of the raw payloads.
				result = !(left.a == right.a);
				break;
			}
			return result;
		}
		private void Lc3Qaa6vpc4AC3cym(H instruction)
		{
			P6ADEy6EbjyEpdMf(true);
		}
		private Dictionary<int, ya.g> ycOXAGUBqwOlpYotvi03r()
		{
			// The table is sized for 256 entries up front. Each key is the code of its descriptor,
			// and a repeated code would make the initializer throw ArgumentException while the
			// table is being built.
			return new Dictionary<int, ya.g>(256)
			{
				{
					this.E.Vc.a,
					new ya.g(this.E.Vc, new ya.f(IOjzmlJSeWCWXzLC))
				},
				{
					this.E.Y.a,
					new ya.g(this.E.Y, new ya.f(hOHL0kiWAM0Xt))
				},
				{
					this.E.Ob.a,
					new ya.g(this.E.Ob, new ya.f(CB1XA7zgyRwYmooVP))
				},
				{
					this.E.S.a,
					new ya.g(this.E.S, new ya.f(rUBazrqw98Nz5Dc4LwbDDaztSr))
				},
				{
					this.E.Xa.a,
					new ya.g(this.E.Xa, new ya.f(zgTXfFCeLpBL9Y5MTJNjaR1vYx))
				},
				{
					this.E.Ka.a,
					new ya.g(this.E.Ka, new ya.f(kzgrFeRf06Ugi7oLDqbp9ZIp))
				},
				{
					this.E.C.a,
					new ya.g(this.E.C, new ya.f(xqqRh0k0STzWkYo))
				},
				{
					this.E.ec.a,
					new ya.g(this.E.ec, new ya.f(hG5tD1xcPeKzVzjkNfQVhNkdxpnD0))
				},
				{
					this.E.hc.a,
					new ya.g(this.E.hc, new ya.f(sJ6OxpNAdiLdWHgWkProxtCW0iu))
				},
				{
					this.E.Oa.a,
					new ya.g(this.E.Oa, new ya.f(OXX5CwVZG30hYeH2Z))
				},
				{
					this.E.t.a,
					new ya.g(this.E.t, new ya.f(VaXQCxoVh1p))
				},
				{
					this.E.K.a,
					new ya.g(this.E.K, new ya.f(bC3urR8LgSmw))
				},
				{
					this.E.ac.a,
					new ya.g(this.E.ac, new ya.f(e3XKTo9tgI4zh1kvzk9rSZJromg9))
				},
				{
					this.E.ba.a,
					new ya.g(this.E.ba, new ya.f(WJT0066t9VjORJ1OI9hAzQuUPgmP57))
				},
				{
					this.E.dc.a,
					new ya.g(this.E.dc, new ya.f(QkXngmAY8ZMs3rDh6))
				},
				{
					this.E.Qa.a,
					new ya.g(this.E.Qa, new ya.f(uoHwEMLBWroJId))
				},
				{
					this.E.ma.a,
					new ya.g(this.E.ma, new ya.f(tFFWCJY7E7Xnt99X2gAguWaTG))
				},
				{
					this.E.Ma.a,
					new ya.g(this.E.Ma, new ya.f(rYcGVGPpo3VouFElAY0irsqjzdat))
				},
				{
					this.E.uc.a,
					new ya.g(this.E.uc, new ya.f(XHV1nv3PtKf6YE9WQDEsdyn))
				},
				{
					this.E.Na.a,
					new ya.g(this.E.Na, new ya.f(OzMXsUEjZWXds14q))
				},
				{
					this.E.Lc.a,
					new ya.g(this.E.Lc, new ya.f(kQkmH8iTEFNm2rj3HQWaXt6MCYgt))
				},
				{
					this.E.wc.a,
					new ya.g(this.E.wc, new ya.f(vK8tRos5E2jjIeTcF1Z))
				},
				{
					this.E.ia.a,
					new ya.g(this.E.ia, new ya.f(BHl3fMD7zaY0sNOdY8lG))
				},
				{
					this.E.fa.a,
					new ya.g(this.E.fa, new ya.f(q2qHdvTAHPYEsDX))
				},
				{
					this.E.Qc.a,
					new ya.g(this.E.Qc, new ya.f(laFtKnIBooTv9bUBosNeuHA7cUi96K))
				},
				{
					this.E.ua.a,
					new ya.g(this.E.ua, new ya.f(pmLMLVaYKnLLI))
				},
				{
					this.E.A.a,
					new ya.g(this.E.A, new ya.f(WEoRhfNOXJ73NrOgqMYFvpUp))
				},
				{
					this.E.Q.a,
					new ya.g(this.E.Q, new ya.f(yzDti7gMGsub3LvdazOHhMc))
				},
				{
					this.E.Tc.a,
					new ya.g(this.E.Tc, new ya.f(Yu8c37C2WiPJoGw3zU57))
				},
				{
					this.E.X.a,
					new ya.g(this.E.X, new ya.f(sXvzluUn1CNF))
				},
				{
					this.E.P.a,
					new ya.g(this.E.P, new ya.f(Y3qqTvVBiuiV6))
				},
				{
					this.E.s.a,
					new ya.g(this.E.s, new ya.f(AjMbSngC3km4jW))
				},
				{
					this.E.pc.a,
					new ya.g(this.E.pc, new ya.f(VnqbM44L5m277L))
				},
				{
					this.E.Eb.a,
					new ya.g(this.E.Eb, new ya.f(s64B3lhuTZP))
				},
				{
					this.E.za.a,
					new ya.g(this.E.za, new ya.f(nRkSPqCf3PcHdr))
				},
				{
					this.E.Ta.a,
					new ya.g(this.E.Ta, new ya.f(z3620EWdLXRZCj))
				},
				{
					this.E.Jb.a,
					new ya.g(this.E.Jb, new ya.f(jTO5E3PaSaZTcpXSc7q9KIRms3))
				},
				{
					this.E.xa.a,
					new ya.g(this.E.xa, new ya.f(tIAJcl86memVQtPDoswi0TC))
				},
				{
					this.E.qa.a,
					new ya.g(this.E.qa, new ya.f(YkHxyhD8APRvUe2jY9F3oh))
				},
				{
					this.E.Sb.a,
					new ya.g(this.E.Sb, new ya.f(jHhPHwXFazO))
				},
				{
					this.E.Ga.a,
					new ya.g(this.E.Ga, new ya.f(UCigqpjqaOFjxjvlKJ3lMi))
				},
				{
					this.E.db.a,
					new ya.g(this.E.db, new ya.f(sz8Dsy5iWwGNMmc))
				},
				{
					this.E.bb.a,
					new ya.g(this.E.bb, new ya.f(zw76RkApWNCgZVad2XDkT))
				},
				{
					this.E.z.a,
					new ya.g(this.E.z, new ya.f(BF17lCvT5zMTq))
				},
				{
					this.E.Vb.a,
					new ya.g(this.E.Vb, new ya.f(ZhTdYju5lyUFjJqz3a13ZIMBmD))
				},
				{
					this.E.Fa.a,
					new ya.g(this.E.Fa, new ya.f(fVE4jGlUMXRyBLDb4))
				},
				{
					this.E.p.a,
					new ya.g(this.E.p, new ya.f(IIVTCcylm9T91RiX))
				},
				{
					this.E.Fb.a,
					new ya.g(this.E.Fb, new ya.f(cIo9nbAO8xmJbsIjOAWgozv))
				},
				{
					this.E.eb.a,
					new ya.g(this.E.eb, new ya.f(F5HBh7EUFLz4Xw6J))
				},
				{
					this.E.Ac.a,
					new ya.g(this.E.Ac, new ya.f(Lc3Qaa6vpc4AC3cym))
				},
				{
					this.E.ub.a,
					new ya.g(this.E.ub, new ya.f(uLF3dAj73E8Wfplult232mAEJpt))
				},
				{
					this.E.qc.a,
					new ya.g(this.E.qc, new ya.f(EhBCkMF9GkeyRf4uSoGtaZJorkKRC))
				},
				{
					this.E.sc.a,
					new ya.g(this.E.sc, new ya.f(unhrs08Mus5xo5f8WCw0SE9Pro))
				},
				{
					this.E.qb.a,
					new ya.g(this.E.qb, new ya.f(nYhFVLjNCeS6w01bOUaZ2))
				},
				{
					this.E.B.a,
					new ya.g(this.E.B, new ya.f(xKaafLsMGuGnHMGgaAuJnTAOn))
				},
				{
					this.E.Ab.a,
					new ya.g(this.E.Ab, new ya.f(mAp0Oi2KGx752Y))
				},
				{
					this.E.W.a,
					new ya.g(this.E.W, new ya.f(UHbd1EgqXEXIXF))
				},
				{
					this.E.x.a,
					new ya.g(this.E.x, new ya.f(espldOZ5CmD))
				},
				{
					this.E.vc.a,
					new ya.g(this.E.vc, new ya.f(gFVW2uhUGvvPNk4ZmWHFrb7RXSS6Tv))
				},
				{
					this.E.om.a,
					new ya.g(this.E.om, new ya.f(Qdj70yYHWX4n7uUmMvFDEaV7iRX))
				},
				{
					this.E.Cb.a,
					new ya.g(this.E.Cb, new ya.f(sXh2gEonvkq))
				},
				{
					this.E.lc.a,
					new ya.g(this.E.lc, new ya.f(cQ4iZBplnPlqiMmWWZU5))
				},
				{
					this.E.Zc.a,
					new ya.g(this.E.Zc, new ya.f(rwzhkOs2wOb2M52zMdSsas))
				},
				{
					this.E.yc.a,
					new ya.g(this.E.yc, new ya.f(lPKBGWeh3Np3lSAVKW8jvT6si))
				},
				{
					this.E.zc.a,
					new ya.g(this.E.zc, new ya.f(Y7yK9wraXkUdWsiZ))
				},
				{
					this.E.ra.a,
					new ya.g(this.E.ra, new ya.f(ubmakrWNiN9gZxdC2CUbooOWvo))
				},
				{
					this.E.Bb.a,
					new ya.g(this.E.Bb, new ya.f(FB4MMeVDhmXXUQKsS13fkc))
				},
				{
					this.E.gc.a,
					new ya.g(this.E.gc, new ya.f(pvil3WUlJBu9m0RAFRRB))
				},
				{
					this.E.N.a,
					new ya.g(this.E.N, new ya.f(YkBfSyOsSutxO8Dd6gdEGT9mUSp9O))
				},
				{
					this.E.Pa.a,
					new ya.g(this.E.Pa, new ya.f(GhtPgmhBkUZ))
				},
				{
					this.E.Qb.a,
					new ya.g(this.E.Qb, new ya.f(q3I1FBfHD8P87B9Xk))
				},
				{
					this.E.Db.a,
					new ya.g(this.E.Db, new ya.f(sS5MqOEpv61oGHwQEEMo3Y))
				},
				{
					this.E.aa.a,
					new ya.g(this.E.aa, new ya.f(YVqUCVzzXow4C))
				},
				{
					this.E.e.a,
					new ya.g(this.E.e, new ya.f(tsD3CfLQoaAwEve1Wf0Nsjr3A))
				},
				{
					this.E.c.a,
					new ya.g(this.E.c, new ya.f(j8sc01aXhKTmS6JeIfA4syS9))
				},
				{
					this.E.Va.a,
					new ya.g(this.E.Va, new ya.f(Ko2c19dGw1OJIOT9zKyd4DsEztuVwT))
				},
				{
					this.E.F.a,
					new ya.g(this.E.F, new ya.f(SIE90jPvUvg8zbSxZ91IeXMPjeSJIS))
				},
				{
					this.E.ha.a,
					new ya.g(this.E.ha, new ya.f(aR7e4oye1I2ID8AuUbN80HzQ7WD85))
				},
				{
					this.E.tc.a,
					new ya.g(this.E.tc, new ya.f(Vtc1LrABB1uwJqvxR5xq8oB))
				},
				{
					this.E.U.a,
					new ya.g(this.E.U, new ya.f(dLj1S49QY0OhaE9BWCK0i3L))
				},
				{
					this.E.Ia.a,
					new ya.g(this.E.Ia, new ya.f(NfL36rLD6j2mX))
				},
				{
					this.E.Za.a,
					new ya.g(this.E.Za, new ya.f(v267hKr7ApEL1yUnCHW2Xe7Hkhpu))
				},
				{
					this.E.Nc.a,
					new ya.g(this.E.Nc, new ya.f(fgxsilhYrbkBf))
				},
				{
					this.E.Gc.a,
					new ya.g(this.E.Gc, new ya.f(KX4Gxsooiw0R))
				},
				{
					this.E.Zb.a,
					new ya.g(this.E.Zb, new ya.f(vdazYpsS0NBt))
				},
				{
					this.E.Aa.a,
					new ya.g(this.E.Aa, new ya.f(reuy3uA8U7AAPb94ZKVqDmwVLZp))
				},
				{
					this.E.Pb.a,
					new ya.g(this.E.Pb, new ya.f(yXwc1kk7mygx))
				},
				{
					this.E.ea.a,
					new ya.g(this.E.ea, new ya.f(iNhCQgtpKaoYYtH5Yr4hpu))
				},
				{
					this.E.w.a,
					new ya.g(this.E.w, new ya.f(W0aqFZ8CeMxCWlFTbtRNkUKesTv))
				},
				{
					this.E.pb.a,
					new ya.g(this.E.pb, new ya.f(SK1B6LMLXgcTFAOU))
				},
				{
					this.E.Wb.a,
					new ya.g(this.E.Wb, new ya.f(cBl6ehGk63Js0o3QOwSpPI))
				},
				{
					this.E.gd.a,
					new ya.g(this.E.gd, new ya.f(I3Y6MVrAh3FsFOgmsVH))
				},
				{
					this.E.Gb.a,
					new ya.g(this.E.Gb, new ya.f(YfKTgt6MuxzZdzI4fYjYzN7JMq))
				},
				{
					this.E.Hb.a,
					new ya.g(this.E.Hb, new ya.f(c4w9CO3tEEfT9fndIl))
				},
				{
					this.E.ca.a,
					new ya.g(this.E.ca, new ya.f(zydMBMDJwWdQchky))
				},
				{
					this.E.da.a,
					new ya.g(this.E.da, new ya.f(fI6APkKsu7TS0))
				},
				{
					this.E.Yc.a,
					new ya.g(this.E.Yc, new ya.f(Wt5b6nZD6o1K))
				},
				{
					this.E.hb.a,
					new ya.g(this.E.hb, new ya.f(s9GEGBoZgPbwdmez))
				},
				{
					this.E.Tb.a,
					new ya.g(this.E.Tb, new ya.f(Wlnggd6FjhXsHQSpwT0dMNlS))
				},
				{
					this.E.Sc.a,
					new ya.g(this.E.Sc, new ya.f(xLaOHfSvqgRSoUQ4vMY))
				},
				{
					this.E.Mb.a,
					new ya.g(this.E.Mb, new ya.f(qCpfXUshPXSofNvKzX))
				},
				{
					this.E.ka.a,
					new ya.g(this.E.ka, new ya.f(ZvNFKnHiOHhJN2QgMDQ5RxLoW8k))
				},
				{
					this.E.D.a,
					new ya.g(this.E.D, new ya.f(v2XptD5EWYHpwNHUseAUR1))
				},
				{
					this.E.kb.a,
					new ya.g(this.E.kb, new ya.f(OHevib8BcGPIsPSX7oEJxNuYMdHHwh))
				},
				{
					this.E.ta.a,
					new ya.g(this.E.ta, new ya.f(oqnHyqz2NHXS))
				},
				{
					this.E.la.a,
					new ya.g(this.E.la, new ya.f(bpSnwEHIQn4h685ZTY3uBnP))
				},
				{
					this.E.Hc.a,
					new ya.g(this.E.Hc, new ya.f(l4STUJGnu2f95OeVMhbjf4Nv))
				},
				{
					this.E.h.a,
					new ya.g(this.E.h, new ya.f(BxNwL1vRBnddDsfAIr))
				},
				{
					this.E.Pc.a,
					new ya.g(this.E.Pc, new ya.f(ERgOTru7bgKKEW5H3E3sJp))
				},
				{
					this.E.ja.a,
					new ya.g(this.E.ja, new ya.f(HQ7a4BkQd5R1zLhc))
				},
				{
					this.E.fc.a,
					new ya.g(this.E.fc, new ya.f(BPOxfcXVIn9KXtrCtd6v))
				},
				{
					this.E.jb.a,
					new ya.g(this.E.jb, new ya.f(q9VWUEYHLaxg8eC1))
				},
				{
					this.E.I.a,
					new ya.g(this.E.I, new ya.f(QiNWWbDHDM3UTjkxP))
				},
				{
					this.E.q.a,
					new ya.g(this.E.q, new ya.f(uFGFeI9BKW9CC7lxkO))
				},
				{
					this.E.v.a,
					new ya.g(this.E.v, new ya.f(Pm3O4SLvVNVvyrvcaMDOsc9w))
				},
				{
					this.E.Rb.a,
					new ya.g(this.E.Rb, new ya.f(NYk56I1AtA1ZPZ0U7ttYZBOiF))
				},
				{
					this.E.Ub.a,
					new ya.g(this.E.Ub, new ya.f(BNfMcbxXoDT))
				},
				{
					this.E.fb.a,
					new ya.g(this.E.fb, new ya.f(BCK78UzqltznsXA4xAE8LYephCHdN))
				},
				{
					this.E.cb.a,
					new ya.g(this.E.cb, new ya.f(IuV3d5aQWByGj5thNr2ZfTutUZLVqn))
				},
				{
					this.E.d.a,
					new ya.g(this.E.d, new ya.f(Duny7lURlNCazY6MHiTr))
				},
				{
					this.E.Kb.a,
					new ya.g(this.E.Kb, new ya.f(O5KJp6SFLnbV3oE55d))
				},
				{
					this.E.cc.a,
					new ya.g(this.E.cc, new ya.f(Zw3FdzLFsXQ7Xbcck1Glmdare8FhUe))
				},
				{
					this.E.pa.a,
					new ya.g(this.E.pa, new ya.f(b3mJKoNhpJF))
				},
				{
					this.E.f.a,
					new ya.g(this.E.f, new ya.f(JCdZ6BuIoNY))
				},
				{
					this.E.Z.a,
					new ya.g(this.E.Z, new ya.f(ERDWjVM9KJ6R3sGzcANS))
				},
				{
					this.E.Ha.a,
					new ya.g(this.E.Ha, new ya.f(mZO4ztoZzfIwyDN))
				},
				{
					this.E.Nb.a,
					new ya.g(this.E.Nb, new ya.f(R9dq35dbDtdiquCVDnCq8rFte))
				},
				{
					this.E.xc.a,
					new ya.g(this.E.xc, new ya.f(tC2lcmqE4JK9qR))
				},
				{
					this.E.ob.a,
					new ya.g(this.E.ob, new ya.f(bb8jOMVgvdElt4U1fb1LY9GScLm))
				},
				{
					this.E.Mc.a,
					new ya.g(this.E.Mc, new ya.f(LqoW3Bdy4OE))
				},
				{
					this.E.Uc.a,
					new ya.g(this.E.Uc, new ya.f(xNb823uXhwMvAZbuS8YMiVVstK))
				},
				{
					this.E.E.a,
					new ya.g(this.E.E, new ya.f(HGCfu0WxsLzgdoPx8a1l3))
				},
				{
					this.E.wb.a,
					new ya.g(this.E.wb, new ya.f(OD3fudioIqV9KoBDj))
				},
				{
					this.E.Oc.a,
					new ya.g(this.E.Oc, new ya.f(brtALPJh5xOEDeRfx))
				},
				{
					this.E.Wa.a,
					new ya.g(this.E.Wa, new ya.f(YOilfMc5ZuZ))
				},
				{
					this.E.O.a,
					new ya.g(this.E.O, new ya.f(Kwip6OSPB87tmLzS6JKzhtZvW8c1ya))
				},
				{
					this.E.j.a,
					new ya.g(this.E.j, new ya.f(z9leSIqNqGyr182TFkIHMkLo))
				},
				{
					this.E.rc.a,
					new ya.g(this.E.rc, new ya.f(uAZEfRz8zatDgteqEGkvWz8F8lO))
				},
				{
					this.E.Ic.a,
					new ya.g(this.E.Ic, new ya.f(vkEuTBJVf5lMzEH8Sd7b4))
				},
				{
					this.E.Ca.a,
					new ya.g(this.E.Ca, new ya.f(DoCUjFXrsUFApuF3UJyRIDAYEu7QQb))
				},
				{
					this.E.g.a,
					new ya.g(this.E.g, new ya.f(U0uQd5SiIx7MCkd))
				},
				{
					this.E.R.a,
					new ya.g(this.E.R, new ya.f(c9i0NN5wsltURGq))
				},
				{
					this.E.kc.a,
					new ya.g(this.E.kc, new ya.f(sBpDSezs01Wraf5fA3w))
				},
				{
					this.E.Xc.a,
					new ya.g(this.E.Xc, new ya.f(oJYhbzIEaRKEVnlwOkA7H0))
				},
				{
					this.E.xb.a,
					new ya.g(this.E.xb, new ya.f(Hx2D4YrJpf5Zq))
				},
				{
					this.E.oa.a,
					new ya.g(this.E.oa, new ya.f(feJBc4QssDRVgPYZmOv))
				},
				{
					this.E.Jc.a,
					new ya.g(this.E.Jc, new ya.f(pgPYtdqi3IzRQ290kpxhgzeBmnoGw))
				},
				{
					this.E.mc.a,
					new ya.g(this.E.mc, new ya.f(VFIR778Fg4LDKbP3))
				},
				{
					this.E.Lb.a,
					new ya.g(this.E.Lb, new ya.f(MaOK5puSvSlt7CT8Jw))
				},
				{
					this.E.Ua.a,
					new ya.g(this.E.Ua, new ya.f(mpc4s3XNWlhbxIQiSxC))
				},
				{
					this.E.Bc.a,
					new ya.g(this.E.Bc, new ya.f(dWKUN57W7H7RXJRoa56WYn0x2D7w))
				},
				{
					this.E.o.a,
					new ya.g(this.E.o, new ya.f(WI8U6HkEbTyTX7lmAERkfjvW6))
				},
				{
					this.E.Ba.a,
					new ya.g(this.E.Ba, new ya.f(fkEKZ0QgD6nrL))
				},
				{
					this.E.ab.a,
					new ya.g(this.E.ab, new ya.f(L3XGxa4VO3YTvgCzeON9))
				},
				{
					this.E.bc.a,
					new ya.g(this.E.bc, new ya.f(Z7ETtAQzFJRFNoD9tozPocEUMQqy88))
				},
				{
					this.E.r.a,
					new ya.g(this.E.r, new ya.f(GRtYT83b6yxnFuR7))
				},
				{
					this.E.tb.a,
					new ya.g(this.E.tb, new ya.f(OPdP2wLkMQ2f3LuDCNs24VEOFug))
				},
				{
					this.E.G.a,
					new ya.g(this.E.G, new ya.f(migzVGwgpQv1TnWDk7))
				},
				{
					this.E.m.a,
					new ya.g(this.E.m, new ya.f(ZrSGqpchvDIrLVYkw))
				},
				{
					this.E.l.a,
					new ya.g(this.E.l, new ya.f(A9QaxEOeP1Wj2glxjRxeh7afpbss))
				},
				{
					this.E.Ec.a,
					new ya.g(this.E.Ec, new ya.f(rSp58KP7s9EsvOK4dXTabh3kmwIr))
				},
				{
					this.E.Ya.a,
					new ya.g(this.E.Ya, new ya.f(XKTlGKzexUDp3vjhK))
				},
				{
					this.E.Rc.a,
					new ya.g(this.E.Rc, new ya.f(GeTwXZtICsQl1i57ZgJE8njepEAf6S))
				},
				{
					this.E.ed.a,
					new ya.g(this.E.ed, new ya.f(KH2NSQAa6PHA))
				},
				{
					this.E.Ib.a,
					new ya.g(this.E.Ib, new ya.f(Brr7ZxjQeuCcErI))
				},
				{
					this.E.sb.a,
					new ya.g(this.E.sb, new ya.f(ddhHrj3SrtqWpYhofTk8sn3))
				},
				{
					this.E.na.a,
					new ya.g(this.E.na, new ya.f(IRe6jBshHvPCralOxBCATZ6F))
				},
				{
					this.E.nc.a,
					new ya.g(this.E.nc, new ya.f(dnIbjCaESxNmfqW))
				},
				{
					this.E.lb.a,
					new ya.g(this.E.lb, new ya.f(YiCYsvyuF62UNptJnI41WD8ovsHk8))
				},
				{
					this.E.fd.a,
					new ya.g(this.E.fd, new ya.f(QBgeklt5Ys3No1bn3eXDo2Ob))
				},
				{
					this.E.T.a,
					new ya.g(this.E.T, new ya.f(LTQJ7z4sJAIQ57UU4aK))
				},
				{
					this.E.Cc.a,
					new ya.g(this.E.Cc, new ya.f(JKtKXaNJRy2QqXZxKSCCUKeM))
				},
				{
					this.E.ad.a,
					new ya.g(this.E.ad, new ya.f(myzt7ZdSES9urY2BGILO3JSX4a))
				},
				{
					this.E.ib.a,
					new ya.g(this.E.ib, new ya.f(GgfCVZGTItqtTnCPrC9GciNaa))
				},
				{
					this.E.Sa.a,
					new ya.g(this.E.Sa, new ya.f(fEC7vG5HoTQOvMmgVavCCKX8ycN))
				},
				{
					this.E.Xb.a,
					new ya.g(this.E.Xb, new ya.f(lE756XbVMwNqaX8zIyWCnjCZpkF))
				},
				{
					this.E.ol.a,
					new ya.g(this.E.ol, new ya.f(BW4MOhQ3BwaRGLL76WOoxVMuMPq68U))
				},
				{
					this.E.J.a,
					new ya.g(this.E.J, new ya.f(eRHCgeXhBASejeYUAf))
				},
				{
					this.E.ic.a,
					new ya.g(this.E.ic, new ya.f(ZdelkMl5yTxprOvZKKeNwvHt39tDgW))
				},
				{
					this.E.dd.a,
					new ya.g(this.E.dd, new ya.f(rfw4ibw3wuyvHofQcJ3CHsit))
				},
				{
					this.E.Da.a,
					new ya.g(this.E.Da, new ya.f(vSFTEbtOzzuZRW3ik9Zex))
				},
				{
					this.E.k.a,
					new ya.g(this.E.k, new ya.f(iqhVED8uNVNR))
				},
				{
					this.E.rb.a,
					new ya.g(this.E.rb, new ya.f(ZnX6DiAgHYAB2oK5cQ))
				},
				{
					this.E.La.a,
					new ya.g(this.E.La, new ya.f(vtvejTKIZMmnqbGruAVno4uakSKeV0))
				},
				{
					this.E.Ea.a,
					new ya.g(this.E.Ea, new ya.f(bwmSj3Qo5A0hy))
				},
				{
					this.E.jc.a,
					new ya.g(this.E.jc, new ya.f(cM64SSpJiUOav8h9HK8gGt))
				},
				{
					this.E.va.a,
					new ya.g(this.E.va, new ya.f(DVqL0hyaIOW4xwdbl0Cfe0xhZJSCz))
				},
				{
					this.E.Dc.a,
					new ya.g(this.E.Dc, new ya.f(VTnhMKjmzpk6kpNYlJ))
				},
				{
					this.E.zb.a,
					new ya.g(this.E.zb, new ya.f(vXSe6A37Q9xLmL4jluuHGbz1xp))
				},
				{
					this.E.Ja.a,
					new ya.g(this.E.Ja, new ya.f(HfNvLBkIHuFrjYb0abMa01Uzi4))
				},
				{
					this.E.L.a,
					new ya.g(this.E.L, new ya.f(VgnIZtEbW24AGKF5g2KfA))
				},
				{
					this.E.Kc.a,
					new ya.g(this.E.Kc, new ya.f(V8z4UHaemRhR1wm))
				},
				{
					this.E.sa.a,
					new ya.g(this.E.sa, new ya.f(VDizkkyV0wxK53zXu7A1i8g4UaYpi))
				},
				{
					this.E.ga.a,
					new ya.g(this.E.ga, new ya.f(Vj8yFD3m8l2TCemRrXY))
				},
				{
					this.E.V.a,
					new ya.g(this.E.V, new ya.f(Vr11yCSeckg4BU0))
				},
				{
					this.E.y.a,
					new ya.g(this.E.y, new ya.f(Uv19ugsiWRgWa0blgSnPywvc1CHiL2))
				},
				{
					this.E.gb.a,
					new ya.g(this.E.gb, new ya.f(UHiwx97zG0wmpI2ne))
				},
				{
					this.E.H.a,
					new ya.g(this.E.H, new ya.f(LDKrJbWsVXvEFatamhYaiPc))
				},
				{
					this.E.Yb.a,
					new ya.g(this.E.Yb, new ya.f(RlAdymnUzqk7OiPlXeWkYKNKlW9))
				},
				{
					this.E.M.a,
					new ya.g(this.E.M, new ya.f(AY1zDdIkiPwrAaTAEJLqrLfjXerg7))
				},
				{
					this.E.yb.a,
					new ya.g(this.E.yb, new ya.f(hHUWSfqhR72xLSC))
				},
				{
					this.E.Fc.a,
					new ya.g(this.E.Fc, new ya.f(dwSGinmSVRMnSq))
				},
				{
					this.E.oo.a,
					new ya.g(this.E.oo, new ya.f(oAnd8JFXNUgIieMwpHRm))
				}
			};
		}
		private void sBpDSezs01Wraf5fA3w(H instruction)
		{
			M value = (M)(object)bHj7PT06YDS();
			// NaN and both infinities are rejected with OverflowException, as the finite check
			// requires. Finite values are pushed back unchanged.
			if (double.IsNaN(value.a) || double.IsInfinity(value.a))
			{
				throw new OverflowException("The value is not finite real number.");
			}
			if9JIwZX9XYthG1Z4itpNTFfoF(value);
		}
		private void UHiwx97zG0wmpI2ne(H instruction)
		{
			i9Zf3vmN1AZ3R1oKnzy1SL();
		}
		private void e3XKTo9tgI4zh1kvzk9rSZJromg9(H instruction)
		{
			if9JIwZX9XYthG1Z4itpNTFfoF(qh[1].hz5nznqpqdpvvznx7pp6hs2d5s4ehcl4LebIrvkcgZYzM14Bxt3MHWE());
		}
	}
}
