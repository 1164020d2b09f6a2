// Stand-in for the maker's Studio shell modules (Devart.Shell): the [Module] attribute, the module
// contract and a base class that ties a module to its provider's container.
using System;
using System.Reflection;

namespace Devart.Shell
{
	/// <summary>
	/// Marks a module of the program. The shell loads it when its feature is available; a module
	/// class that is an IModule is made and attached.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class ModuleAttribute : Attribute
	{
		public ModuleAttribute(string id, bool required)
		{
			Id = new Guid(id);
			Required = required;
		}

		public Guid Id { get; }

		/// <summary>
		/// The maker marks shells and provider modules with true; the stand-in records it only.
		/// </summary>
		public bool Required { get; }

		public string Feature { get; set; }
	}

	public interface IModule
	{
		/// <summary>
		/// The id the module's [Module] attribute gives.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// The database provider the module works for, or Guid.Empty. The shell fills the
		/// provider's container (ServiceManager.GetContainer) from the [IocRegistration] classes in
		/// the module's namespace before it attaches the module.
		/// </summary>
		Guid ProviderId { get; }

		/// <summary>
		/// Called once the module's container is filled and the shell's services exist.
		/// </summary>
		void Attach();

		/// <summary>
		/// Called when the shell unloads.
		/// </summary>
		void Detach();
	}

	public abstract class ModuleBase : IModule
	{
		protected ModuleBase()
		{
		}

		protected ModuleBase(Guid providerId)
		{
			ProviderId = providerId;
		}

		public Guid Id
		{
			get
			{
				ModuleAttribute attribute = GetType().GetCustomAttribute<ModuleAttribute>(false);
				return attribute == null ? GetType().GUID : attribute.Id;
			}
		}

		public Guid ProviderId { get; }

		/// <summary>
		/// The provider's container (the shell container when the module has no provider).
		/// </summary>
		public IIocContainer Container
		{
			get { return ProviderId == Guid.Empty ? (IIocContainer)ServiceManager.Container : ServiceManager.GetContainer(ProviderId); }
		}

		public virtual void Attach()
		{
		}

		public virtual void Detach()
		{
		}
	}
}
