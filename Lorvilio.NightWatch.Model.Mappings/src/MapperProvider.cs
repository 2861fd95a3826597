using AutoMapper;
using System;
using System.Linq;

namespace Lorvilio.NightWatch.Model.Mappings
{
    /// <summary>
    /// It provides automapper.
    /// </summary>
    public sealed class MapperProvider
    {
        private static readonly MapperProvider instance;

        /// <summary>
        /// MapperConfiguration for AutoMapper
        /// </summary>
        private MapperConfiguration _mapperConfiguration { get; set; }

        /// <summary>
        /// Mapper for mapping DTOs
        /// </summary>
        private IMapper _mapper { get; set; }

        /// <summary>
        /// The static constructor runs once per app domain, so profile scanning and validation
        /// happen a single time before first use; an invalid mapping surfaces as a
        /// TypeInitializationException on first access.
        /// </summary>
        static MapperProvider()
        {
            instance = new MapperProvider();
        }

        /// <summary>
        /// Ctor, here we lookup all solution
        /// profiles for validation and creating mapper
        /// </summary>
        private MapperProvider()
        {
            // The expression is local so profiles can only be added here; once the configuration
            // is built it is treated as sealed.
            var mapperConfigurationExpression = new MapperConfigurationExpression();

            // Find all profiles
            foreach (var type in typeof(IModelMappingsAssemblyMarker).Assembly.GetTypes()
                .Where(x => typeof(Profile).IsAssignableFrom(x)))
            {
                // Add found profiles to mapper configuration
                mapperConfigurationExpression.AddProfile(Activator.CreateInstance(type) as Profile);
            }

            // Create configuration
            _mapperConfiguration = new MapperConfiguration(mapperConfigurationExpression);

            // Check if all profiles created in right way
            _mapperConfiguration.AssertConfigurationIsValid();

            // Create mapper for mapping DTOs
            _mapper = _mapperConfiguration.CreateMapper();
        }

        public IMapper Mapper { get => _mapper; }

        /// <summary>
        /// Every caller shares this one mapper, so it must only be used in ways that are safe
        /// across threads.
        /// </summary>
        public static MapperProvider Instance => instance;
    }
}
