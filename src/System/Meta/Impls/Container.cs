/*
 * Holds the per-type state behind MetaService: one handler per Guid, plus once-only processing of
 * the type's attributes and of its members' attributes. Member processing walks the class chain
 * and lets each marker attribute add ComputeHandles to handlers. Those handles later run in the
 * order they were added whenever a caller invokes Compute. Both steps run under a lock on the
 * container, and type processing always comes first.
 */
using System;
using System.Collections.Generic;
using System.Meta.Attributes;
using System.Meta.Interfaces;
using System.Reflection;
using System.Runtime.InteropServices;

namespace System.Meta.Impls
{
	public class Container : IContainer
	{
		private Dictionary<Guid, Handler> m_handlers = new Dictionary<Guid, Handler>( guidEqualityComparer );

		/// <summary>
		/// The flags are set before the work starts, so a re-entrant call on the same thread inside
		/// the lock does not process the type twice.
		/// </summary>
		private bool m_computeMembers = false;

		private bool m_computeType = false;

		private Type m_type;

		public Container( Type _type )
		{
			m_type = _type;
		}

		/// <summary>
		/// Returns the same handler for the same id every time. An id that no attribute used gets
		/// an empty handler, so Compute on it does nothing.
		/// </summary>
		public IHandler GetHandler( Guid _id )
		{
			Handler _handler;
			lock ( this )
			{
				if ( !m_handlers.TryGetValue( _id, out _handler ) )
				{
					_handler = new Handler();
					m_handlers.Add( _id, _handler );
				}
			}
			return _handler;
		}

		public void PrepareType()
		{
			lock ( this )
			{
				if ( !m_computeType )
				{
					m_computeType = true;
					ComputeType();
				}
			}
		}

		public void PrepareMembers()
		{
			lock ( this )
			{
				// Type attributes are processed before member attributes even when PrepareType was
				// never called.
				if ( !m_computeType )
				{
					m_computeType = true;
					ComputeType();
				}
				if ( !m_computeMembers )
				{
					m_computeMembers = true;
					ComputeMembers();
				}
			}
		}

		private void ComputeType()
		{
			// Only attributes declared on this exact type are read, since inherit is false.
			var typeAttributes = (TypeAttribute[])m_type.GetCustomAttributes( typeof( TypeAttribute ), false );
			foreach ( var typeAttribute in typeAttributes )
				typeAttribute.PrepareType( this, m_type );
			foreach ( var typeAttribute in typeAttributes )
				typeAttribute.ComputeType( this, m_type );
		}

		private class GuidEqualityComparer : IEqualityComparer<Guid>
		{
			public GuidEqualityComparer()
			{ }

			public bool Equals( Guid x, Guid y ) => x == y;

			public int GetHashCode( Guid obj ) => obj.GetHashCode();
		}

		private static GuidEqualityComparer guidEqualityComparer = new GuidEqualityComparer();

		/// <summary>
		/// Walks from the type up to object, or to the end of an interface's chain, collecting
		/// declared members of every class, derived ones first.
		/// </summary>
		private void ComputeMembers()
		{
			var _members = new List<MemberInfo>();

			var _tmp = m_type;
			// For an interface, BaseType is null, which ends the loop after one level. Members
			// declared by object itself are never collected.
			while ( _tmp != null && _tmp != typeof( object ) )
			{
				var fields = _tmp.GetFields( System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public );
				_members.AddRange( fields );
				var properties = _tmp.GetProperties( System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public );
				_members.AddRange( properties );
				var events = _tmp.GetEvents( System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public );
				_members.AddRange( events );
				var methods = _tmp.GetMethods( System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public );
				_members.AddRange( methods );
				_tmp = _tmp.BaseType;
			}

			// Only sequential layout reorders the list. Instance fields then follow their memory
			// offsets: for example, int fields at offsets 0 and 4 sort before any property, event
			// or method, which all share int.MaxValue. List.Sort is not stable, so members with
			// equal keys may change their relative order.
			var layouts = (StructLayoutAttribute[])m_type.GetCustomAttributes( typeof( StructLayoutAttribute ), false );
			if ( layouts.Length > 0 && layouts[0].Value == LayoutKind.Sequential )
			{
				_members.Sort( CompareByOffset );
			}
			foreach ( var m_member in _members )
			{
				// Handles are added in this member order, so derived-class fields run before
				// base-class fields in each Compute.
				var attributes = (MemberAttribute[])m_member.GetCustomAttributes( typeof( MemberAttribute ), false );
				if ( attributes.Length == 0 )
					continue;
				foreach ( var attribute in attributes )
					attribute.PrepareMember( this, m_member );
				foreach ( var attribute in attributes )
					attribute.ComputeMember( this, m_member );
			}
		}

		private int CompareByOffset( MemberInfo _first, MemberInfo _second )
		{
			// OffsetOf accepts only instance fields, so the other members go after them.
			var firstOffset = ( _first as FieldInfo )?.IsStatic == false ? Marshal.OffsetOf( m_type, _first.Name ).ToInt32() : int.MaxValue;
			int secondOffset = ( _second as FieldInfo )?.IsStatic == false ? Marshal.OffsetOf( m_type, _second.Name ).ToInt32() : int.MaxValue;
			return firstOffset.CompareTo( secondOffset );
		}
	}
}
