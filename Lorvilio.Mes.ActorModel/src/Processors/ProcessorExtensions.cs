/*
 * Registers the seven reading processors as transient services, so every resolution builds a new
 * instance. The processors shown subscribe to state-service events in their constructors, so each
 * resolved instance needs disposing.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Lorvilio.Mes.ActorModel.Processors
{
    public static class ProcessorExtensions
    {

        public static void ConfigureReadingProcessors(this IServiceCollection services)
        {
            services.AddTransient<AlertProcessor>();
            services.AddTransient<CounterProcessor>();
            services.AddTransient<StoppageProcessor>();
            services.AddTransient<WorkOrderProcessor>();
            services.AddTransient<PulseCounterProcessor>();
            services.AddTransient<TestProductionProcessor>();
            services.AddTransient<MesSystemStatusProcessor>();
        }
    
    
    }
}
