using System.Linq;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Infrastructure.EntityFactoryFrameWork;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Core
{
    /// <summary>
    /// Registers the core's services, repositories, factories and validators and starts on the home
    /// menu. The platform services and the SQLite connection factory are registered by the host.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var ioc = Mvx.IoCProvider;
            // Each I<Name> goes to <Name> as a lazy singleton, so the repositories and the services
            // share one UnitOfWork, whose connection opens on first use.
            var register = typeof(IMvxIoCProvider).GetMethod(nameof(IMvxIoCProvider.LazyConstructAndRegisterSingleton));
            var endings = new[] { "Service", "Repository", "Factory", "UnitOfWork", "RestClient" };
            foreach (var type in GetType().Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && endings.Any(t.Name.EndsWith)))
                foreach (var face in type.GetInterfaces().Where(i => i.Name == "I" + type.Name))
                    register.MakeGenericMethod(face, type).Invoke(ioc, null);

            ioc.LazyConstructAndRegisterSingleton<IEntityFactory<ProspectiveClient>, ProspectiveClientFactory>();
            ioc.RegisterType<IEntityValidator<PolicyDetail>, PolicyDetailValidator>();
            ioc.RegisterType<IEntityValidator<Member>, MemberValidator>();
            ioc.RegisterType<IEntityValidator<MiniPolicy>, MiniPolicyValidator>();
            ioc.RegisterType<IEntityValidator<AddressDetail>, AddressValidator>();
            ioc.RegisterType<IEntityValidator<ContactDetail>, ContactValidator>();

            RegisterAppStart<HomeViewModel>();
        }
    }
}
