/*
 * Builds a generator from simulation options. The two-argument Create chooses purely by
 * GeneratorType and leaves DataType unset. The three-argument Create chooses by the reading's data
 * type first: bool, Guid, DateTime and string readings always get their own generator, and only
 * numeric readings consult GeneratorType. It assigns DataType, which validates it, and returns the
 * generator together with the options object it was given.
 */
using System;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Simulation.Generators;

namespace Lorvilio.NightWatch.Models.Simulation;
public static class NwGeneratorFactory
{
    public static NwGeneratorBase Create(DataCollectorTypes dataCollectorType, NwSimulationOptions options)
    {
        NwGeneratorBase _create()
        {
            // Any GeneratorType not listed throws ArgumentOutOfRangeException.
            switch (options.GeneratorType)
            {
                case (NwGeneratorTypes.Boolean):
                    return new NwBooleanGenerator(dataCollectorType, options.BooleanGeneration);
                case (NwGeneratorTypes.Guid):
                    return new NwGuidGenerator(dataCollectorType, options.GuidGeneratorOptions);
                case (NwGeneratorTypes.DateTime):
                    return new NwDateTimeGenerator(dataCollectorType, options.DateTimeGeneratorOptions);
                case (NwGeneratorTypes.String):
                    return new NwStringGenerator(dataCollectorType, options.StringGeneratorOptions);
                case (NwGeneratorTypes.Number):
                    return new NwNumberGenerator(dataCollectorType, options.NumberGeneration);
                case (NwGeneratorTypes.RandomNumber):
                    return new NwRandomNumberGenerator(dataCollectorType, options.RandomNumberGeneration);
                case (NwGeneratorTypes.GaussianNumber):
                    return new NwGaussianNumberGenerator(dataCollectorType, options.GaussianNumberGeneration);
                default:
                    throw new ArgumentOutOfRangeException("GeneratorType");
            }
        }

        return _create();
    }

    public static (NwGeneratorBase, NwGeneratorOptionsBase) Create(DataCollectorTypes dataCollectorType,
                                 NwSimulationOptions options,
                                 NwDataTypes dataType)
    {
        // Only the three numeric generators can be built here; any other GeneratorType, such as
        // Boolean, falls back to the number generator.
        NwGeneratorBase _create()
        {
            switch (options.GeneratorType)
            {
                case (NwGeneratorTypes.Number):
                    return new NwNumberGenerator(dataCollectorType, options.NumberGeneration);
                case (NwGeneratorTypes.GaussianNumber):
                    return new NwGaussianNumberGenerator(dataCollectorType, options.GaussianNumberGeneration);
                case (NwGeneratorTypes.RandomNumber):
                    return new NwRandomNumberGenerator(dataCollectorType, options.RandomNumberGeneration);
                default:
                    return new NwNumberGenerator(dataCollectorType, options.NumberGeneration);
            }
        }

        NwGeneratorOptionsBase _options()
        {
            switch (options.GeneratorType)
            {
                case (NwGeneratorTypes.Number):
                    return options.NumberGeneration;
                case (NwGeneratorTypes.GaussianNumber):
                    return options.GaussianNumberGeneration;
                case (NwGeneratorTypes.RandomNumber):
                    return options.RandomNumberGeneration;
                default:
                    // For a type outside the switch this returns the number options, matching the
                    // Number generator that _create builds.
                    return options.NumberGeneration;
            }
        }

        // The collector type is the tuple's second item. An array type is reduced to its element
        // type, so bool[] is handled like bool.
        var (_, collectorType) = dataType.DataCollectorType(dataCollectorType);
        var destinationType = collectorType.IsArray ? collectorType.GetElementType() : collectorType;

        if (destinationType == typeof(bool))
        {
            // Setting DataType in the initializer runs validation when the generator is created.
            return (new NwBooleanGenerator(dataCollectorType, options.BooleanGeneration) { DataType = dataType },
                        options.BooleanGeneration
                    );
        }
        else if (destinationType == typeof(Guid))
        {
            return (new NwGuidGenerator(dataCollectorType, options.GuidGeneratorOptions) { DataType = dataType },
                        options.GuidGeneratorOptions
                    );
        }
        else if (destinationType == typeof(DateTime))
        {
            return (new NwDateTimeGenerator(dataCollectorType, options.DateTimeGeneratorOptions) { DataType = dataType },
                        options.DateTimeGeneratorOptions
                    );
        }
        else if (destinationType == typeof(string))
        {
            return (new NwStringGenerator(dataCollectorType, options.StringGeneratorOptions) { DataType = dataType },
                        options.StringGeneratorOptions
                    );
        }
        else if (dataType.IsNumeric(dataCollectorType))
        {
            // _create and _options switch on the same GeneratorType with the same fallback, so the
            // returned options belong to the returned generator.
            var generator = _create();
            NwGeneratorOptionsBase generatorOpts = _options();
            // The setter runs the generator's ValidateDataType and throws
            // ArgumentOutOfRangeException if the type is rejected.
            generator.DataType = dataType;
            return (generator, generatorOpts);
        }

        // Any data type that matches none of the four types above and is not numeric ends here.
        throw new ArgumentOutOfRangeException("dataType");
    }
}
