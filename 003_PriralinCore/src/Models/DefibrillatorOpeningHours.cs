/*
 * Immutable record pairing a defibrillator with an opening importance and free-text opening hours.
 */
using Priralin.Core.Dto;

namespace Priralin.Core.Models;

public record DefibrillatorOpeningHours(
    Defibrillator Defibrillator,
    OpeningImportance OpeningImportance,
    string TextValue);
