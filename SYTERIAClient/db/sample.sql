-- Small sample data set for the syteria database (load after schema.sql).
--
-- Catalog (id paths):
--   {1}  Volkswirtschaft
--     {1,11}     Deutschland   {1,11,-1} Series: DE_CPI_M, DE_EXP_Q, DE_GDP_A, DE_GDP_Q
--     {1,12}     Frankreich    {1,12,-1} Series: FR_CPI_M, FR_GDP_Q
--   {2}  Arbeitsmarkt
--     {2,21}     Deutschland   {2,21,-1} Series: DE_UNEMP_M
--   {3}  Finanzmärkte
--     {3,31}     Zinsen        {3,31,-1} Series: EA_RATE_M
-- Dates are the first day of each period.

INSERT INTO mb_catalog (path, text) VALUES
    ('{1}',        'Volkswirtschaft'),
    ('{1,11}',     'Deutschland'),
    ('{1,11,-1}',  'Series'),
    ('{1,12}',     'Frankreich'),
    ('{1,12,-1}',  'Series'),
    ('{2}',        'Arbeitsmarkt'),
    ('{2,21}',     'Deutschland'),
    ('{2,21,-1}',  'Series'),
    ('{3}',        'Finanzmärkte'),
    ('{3,31}',     'Zinsen'),
    ('{3,31,-1}',  'Series');

INSERT INTO mb_series (identifier, description, frequency, unit, source, updatets, path) VALUES
    ('DE_GDP_Q',   'Deutschland, Bruttoinlandsprodukt, preisbereinigt',       'Quarterly', 'Mrd. EUR',       'Destatis',                 '2024-02-23', '{1,11}'),
    ('DE_CPI_M',   'Deutschland, Verbraucherpreisindex',                      'Monthly',   'Index 2015=100', 'Destatis',                 '2024-01-16', '{1,11}'),
    ('DE_GDP_A',   'Deutschland, Bruttoinlandsprodukt, jährlich',             'Annual',    'Mrd. EUR',       'Destatis',                 '2024-01-15', '{1,11}'),
    ('DE_EXP_Q',   'Deutschland, Exporte von Waren (Lücke 2016-2017)',        'Quarterly', 'Mrd. EUR',       'Destatis',                 '2019-02-08', '{1,11}'),
    ('FR_GDP_Q',   'Frankreich, Bruttoinlandsprodukt, preisbereinigt',        'Quarterly', 'Mrd. EUR',       'INSEE',                    '2024-01-30', '{1,12}'),
    ('FR_CPI_M',   'Frankreich, Verbraucherpreisindex',                       'Monthly',   'Index 2015=100', 'INSEE',                    '2024-01-12', '{1,12}'),
    ('DE_UNEMP_M', 'Deutschland, Arbeitslosenquote',                          'Monthly',   'Prozent',        'Bundesagentur für Arbeit', '2024-01-03', '{2,21}'),
    ('EA_RATE_M',  'Euroraum, Hauptrefinanzierungssatz der EZB',              'Monthly',   'Prozent',        'EZB',                      '2024-01-02', '{3,31}');

-- Observations. Values follow a simple formula so the data stays small and readable.
INSERT INTO mb_data (identifier, date, value)
SELECT 'DE_GDP_Q', d::date, round((800 + 4 * n)::numeric, 1)::double precision
FROM generate_series('2019-01-01'::date, '2023-10-01', interval '3 months') WITH ORDINALITY AS g(d, n);

INSERT INTO mb_data (identifier, date, value)
SELECT 'DE_CPI_M', d::date, round((101 + 0.5 * n)::numeric, 1)::double precision
FROM generate_series('2021-01-01'::date, '2023-12-01', interval '1 month') WITH ORDINALITY AS g(d, n);

INSERT INTO mb_data (identifier, date, value)
SELECT 'DE_GDP_A', d::date, round((2800 + 75.5 * n)::numeric, 1)::double precision
FROM generate_series('2010-01-01'::date, '2023-01-01', interval '1 year') WITH ORDINALITY AS g(d, n);

-- Gap of more than one year: 2015 and 2018, nothing in 2016-2017.
INSERT INTO mb_data (identifier, date, value) VALUES
    ('DE_EXP_Q', '2015-01-01', 292.4), ('DE_EXP_Q', '2015-04-01', 296.1),
    ('DE_EXP_Q', '2015-07-01', 294.8), ('DE_EXP_Q', '2015-10-01', 299.5),
    ('DE_EXP_Q', '2018-01-01', 325.2), ('DE_EXP_Q', '2018-04-01', 328.7),
    ('DE_EXP_Q', '2018-07-01', 321.9), ('DE_EXP_Q', '2018-10-01', 330.25);

INSERT INTO mb_data (identifier, date, value)
SELECT 'FR_GDP_Q', d::date, round((560 + 3.5 * n)::numeric, 1)::double precision
FROM generate_series('2020-01-01'::date, '2023-10-01', interval '3 months') WITH ORDINALITY AS g(d, n);

INSERT INTO mb_data (identifier, date, value)
SELECT 'FR_CPI_M', d::date, round((107 + 0.4 * n)::numeric, 1)::double precision
FROM generate_series('2022-01-01'::date, '2023-12-01', interval '1 month') WITH ORDINALITY AS g(d, n);

INSERT INTO mb_data (identifier, date, value)
SELECT 'DE_UNEMP_M', d::date, round((5.0 + 0.1 * (n % 7))::numeric, 1)::double precision
FROM generate_series('2022-01-01'::date, '2023-12-01', interval '1 month') WITH ORDINALITY AS g(d, n);

INSERT INTO mb_data (identifier, date, value)
SELECT 'EA_RATE_M', d::date, least(4.5, greatest(0.0, 0.5 * (n - 6)))::double precision
FROM generate_series('2022-01-01'::date, '2023-12-01', interval '1 month') WITH ORDINALITY AS g(d, n);

-- Dimensions (Selection tab and pivot columns).
INSERT INTO mb_dimension (id, code, text, cn, sort) VALUES
    (1, 'land',          'Land',         'Country',   1),
    (2, 'einheit',       'Einheit',      'Unit',      2),
    (3, 'periodizitaet', 'Periodizität', 'Frequency', 3);

INSERT INTO mb_dimension_value (id, dimension_id, code, text, cn, iso) VALUES
    (101, 1, 'DE',      'Deutschland',     'Germany',   'DE'),
    (102, 1, 'FR',      'Frankreich',      'France',    'FR'),
    (103, 1, 'EA',      'Euroraum',        'Euro area', NULL),
    (201, 2, 'EUR_BN',  'Mrd. EUR',        'EUR bn',    NULL),
    (202, 2, 'IDX2015', 'Index 2015=100',  'Index',     NULL),
    (203, 2, 'PCT',     'Prozent',         'Percent',   NULL),
    (301, 3, 'M',       'Monatlich',       'Monthly',   NULL),
    (302, 3, 'Q',       'Vierteljährlich', 'Quarterly', NULL),
    (303, 3, 'A',       'Jährlich',        'Annual',    NULL);

-- Land from the identifier prefix, Einheit from the unit, Periodizität from the frequency,
-- so the dimensions always agree with the series table.
INSERT INTO mb_series_dimension (identifier, value_id)
SELECT s.identifier, v.id
FROM mb_series s
JOIN mb_dimension_value v
  ON (v.dimension_id = 1 AND v.code = split_part(s.identifier, '_', 1))
  OR (v.dimension_id = 2 AND v.text = s.unit)
  OR (v.dimension_id = 3 AND v.cn = s.frequency);
