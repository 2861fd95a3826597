/*
 * Builds one shared AutoMapper mapper from every Profile type found in this assembly, validates it
 * once and exposes it through a singleton.
 */
using System.Reflection;
using AutoMapper;

namespace Lorvilio.Mes.DataStore.EasyMesApi
{
    internal class MapperProvider
    {
        #region Singleton

        private static readonly MapperProvider instance = new MapperProvider();
        private MapperConfiguration _mapperConfiguration;
        private IMapper _mapper;
        /// <summary>
        /// The explicit static constructor keeps the instance from being built before the class is
        /// first used.
        /// </summary>
        static MapperProvider() { }
        private MapperProvider()
        {
            var config = new MapperConfigurationExpression();
            foreach (Type type in typeof(MapperProvider).Assembly.GetTypes().Where(x => typeof(Profile).IsAssignableFrom(x)))
            {
                config.AddProfile(Activator.CreateInstance(type) as Profile);
            }
            _mapperConfiguration = new MapperConfiguration(config);
            // Throws if any destination member is unmapped, so a bad profile fails the first time
            // the singleton is touched.
            _mapperConfiguration.AssertConfigurationIsValid();
            _mapper = _mapperConfiguration.CreateMapper();
        }
        public IMapper Mapper => _mapper;
        public static MapperProvider Instance => instance;
        #endregion Singleton
    }
}
