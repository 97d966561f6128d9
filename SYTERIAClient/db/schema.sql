-- Schema of the syteria time-series database: tables and the eight functions the client
-- (SYTERIAClient) and the Excel add-in (TorvaZa) call over ODBC.
--
-- Types are chosen for what the ODBC driver hands to .NET: integer -> Int32, text -> String,
-- date -> DateTime, double precision -> Double. The code turns only String, DateTime and Double
-- into text, so no shown value is numeric (numeric would arrive as Decimal and show empty).
--
-- Loading this file drops and recreates every object, so it can be loaded again and again.

DROP FUNCTION IF EXISTS mb_topics();
DROP FUNCTION IF EXISTS mb_nextlevel_zmq(integer[]);
DROP FUNCTION IF EXISTS mb_selection_zmq(integer[]);
DROP FUNCTION IF EXISTS mb_listseries_zmq(integer[]);
DROP FUNCTION IF EXISTS mb_search_zmq(text);
DROP FUNCTION IF EXISTS mb_timeseriesdata_zmq(text);
DROP FUNCTION IF EXISTS mb_timeseriesmetadata_zmq(text);
DROP FUNCTION IF EXISTS mb_timeseriesdata_full_zmq(text);
DROP VIEW IF EXISTS mb_series_list;
DROP FUNCTION IF EXISTS mb_path_prefix(integer[]);
DROP TABLE IF EXISTS mb_series_dimension, mb_dimension_value, mb_dimension,
                     mb_data, mb_series, mb_catalog;

-- Catalog tree. A node is identified by its id path from the root, e.g. {1}, {1,11}, {1,11,-1}.
-- A node with id -1 means "list the series here"; negative ids show in italics.
CREATE TABLE mb_catalog (
    path integer[] PRIMARY KEY,
    text text      NOT NULL
);

-- A series belongs to the catalog node at path (the path without the -1 node).
CREATE TABLE mb_series (
    identifier  text      PRIMARY KEY CHECK (identifier !~ '[ ,:]'),
    description text      NOT NULL,
    frequency   text      NOT NULL,   -- 'Monthly', 'Quarterly', 'Annual': the code reads the first letter
    unit        text      NOT NULL,
    source      text      NOT NULL,
    updatets    date      NOT NULL,
    path        integer[] NOT NULL REFERENCES mb_catalog
);

CREATE TABLE mb_data (
    identifier text             NOT NULL REFERENCES mb_series,
    date       date             NOT NULL,   -- first day of the period
    value      double precision NOT NULL,
    PRIMARY KEY (identifier, date)
);

-- Dimensions of the series (Selection tab, pivot columns).
CREATE TABLE mb_dimension (
    id   integer PRIMARY KEY,
    code text    NOT NULL,     -- e.g. 'land'
    text text    NOT NULL,     -- e.g. 'Land' (pivot column name, Selection tab)
    cn   text    NOT NULL,     -- e.g. 'Country'
    sort integer NOT NULL
);

CREATE TABLE mb_dimension_value (
    id           integer PRIMARY KEY,
    dimension_id integer NOT NULL REFERENCES mb_dimension,
    code         text    NOT NULL,   -- e.g. 'DE'
    text         text    NOT NULL,   -- e.g. 'Deutschland' (pivot cell, Selection tab)
    cn           text    NOT NULL,   -- e.g. 'Germany'; for Periodizität the frequency word
    iso          text                -- e.g. 'DE'; gives the pivot a "<dimension>_ISO" column
);

CREATE TABLE mb_series_dimension (
    identifier text    NOT NULL REFERENCES mb_series,
    value_id   integer NOT NULL REFERENCES mb_dimension_value,
    PRIMARY KEY (identifier, value_id)
);

-- The non-negative ids of a path in their order: {1,11,-1} -> {1,11}.
CREATE FUNCTION mb_path_prefix(p integer[]) RETURNS integer[]
LANGUAGE sql IMMUTABLE AS $$
    SELECT coalesce(array_agg(u.id ORDER BY u.n), '{}')
    FROM unnest(p) WITH ORDINALITY AS u(id, n)
    WHERE u.id >= 0
$$;

-- One row per series as the series list shows it (columns are looked up by name).
CREATE VIEW mb_series_list AS
SELECT s.identifier,
       s.description,
       s.frequency,
       (SELECT min(d.date) FROM mb_data d WHERE d.identifier = s.identifier) AS startdate,
       (SELECT max(d.date) FROM mb_data d WHERE d.identifier = s.identifier) AS enddate,
       (SELECT d.value FROM mb_data d WHERE d.identifier = s.identifier
         ORDER BY d.date DESC LIMIT 1) AS lastvalue,
       s.unit,
       s.updatets,
       s.source
FROM mb_series s;

-- Top level of the catalog: (id, text).
CREATE FUNCTION mb_topics()
RETURNS TABLE (id integer, text text)
LANGUAGE sql STABLE AS $$
    SELECT c.path[1], c.text
    FROM mb_catalog c
    WHERE cardinality(c.path) = 1
    ORDER BY c.path[1]
$$;

-- Children of the node at the given id path: (id, text).
-- Example: select * from mb_nextlevel_zmq(1,11);
CREATE FUNCTION mb_nextlevel_zmq(VARIADIC p integer[])
RETURNS TABLE (id integer, text text)
LANGUAGE sql STABLE AS $$
    SELECT c.path[cardinality(c.path)], c.text
    FROM mb_catalog c
    WHERE cardinality(c.path) = cardinality(p) + 1
      AND c.path[1:cardinality(p)] = p
    ORDER BY c.path[cardinality(c.path)]
$$;

-- Dimensions and their values used by the series under the given path:
-- (dimension_id, dimension_text, value_id, value_text), by position.
CREATE FUNCTION mb_selection_zmq(VARIADIC p integer[])
RETURNS TABLE (dimension_id integer, dimension_text text, value_id integer, value_text text)
LANGUAGE sql STABLE AS $$
    SELECT DISTINCT d.id, d.text, v.id, v.text
    FROM mb_series s
    JOIN mb_series_dimension sd ON sd.identifier = s.identifier
    JOIN mb_dimension_value v ON v.id = sd.value_id
    JOIN mb_dimension d ON d.id = v.dimension_id
    WHERE s.path[1:cardinality(mb_path_prefix(p))] = mb_path_prefix(p)
    ORDER BY d.id, v.id
$$;

-- Series under the given path (a trailing -1 is ignored).
-- Example: select * from mb_listseries_zmq(1,11,-1);
CREATE FUNCTION mb_listseries_zmq(VARIADIC p integer[])
RETURNS SETOF mb_series_list
LANGUAGE sql STABLE AS $$
    SELECT l.*
    FROM mb_series_list l
    JOIN mb_series s ON s.identifier = l.identifier
    WHERE s.path[1:cardinality(mb_path_prefix(p))] = mb_path_prefix(p)
    ORDER BY l.identifier
$$;

-- Series whose identifier or description contains the search text, ignoring case.
CREATE FUNCTION mb_search_zmq(p_search text)
RETURNS SETOF mb_series_list
LANGUAGE sql STABLE AS $$
    SELECT l.*
    FROM mb_series_list l
    WHERE position(lower(p_search) IN lower(l.identifier)) > 0
       OR position(lower(p_search) IN lower(l.description)) > 0
    ORDER BY l.identifier
$$;

-- Observations of one series in date order: (identifier, date, value).
CREATE FUNCTION mb_timeseriesdata_zmq(p_identifier text)
RETURNS TABLE (identifier text, date date, value double precision)
LANGUAGE sql STABLE AS $$
    SELECT d.identifier, d.date, d.value
    FROM mb_data d
    WHERE d.identifier = p_identifier
    ORDER BY d.date
$$;

-- Metadata of one series: one row, identifier first.
CREATE FUNCTION mb_timeseriesmetadata_zmq(p_identifier text)
RETURNS TABLE (identifier text, description text, frequency text, unit text, source text,
               startdate date, enddate date, lastvalue double precision, updatets date)
LANGUAGE sql STABLE AS $$
    SELECT l.identifier, l.description, l.frequency, l.unit, l.source,
           l.startdate, l.enddate, l.lastvalue, l.updatets
    FROM mb_series_list l
    WHERE l.identifier = p_identifier
$$;

-- Long form of one series for the pivot export. Per date: first the value row
-- (dimension_code 'value', the value as text in value_code), then one row per dimension of
-- the series in mb_dimension.sort order. The pivot takes a dimension row's column name from
-- dimension_text and its cell from value_text, the frequency word from value_cn of the
-- 'Periodizität' row, and adds a "<dimension_text>_ISO" column where value_iso is set.
CREATE FUNCTION mb_timeseriesdata_full_zmq(p_identifier text)
RETURNS TABLE (identifier text, date date,
               dimension_id integer, dimension_cn text, dimension_text text, dimension_code text,
               value_id integer, value_cn text, value_text text, value_code text, value_iso text)
LANGUAGE sql STABLE AS $$
    SELECT r.identifier, r.date,
           r.dimension_id, r.dimension_cn, r.dimension_text, r.dimension_code,
           r.value_id, r.value_cn, r.value_text, r.value_code, r.value_iso
    FROM (
        SELECT x.identifier, x.date, 0 AS sort,
               0 AS dimension_id, 'value' AS dimension_cn, 'Wert' AS dimension_text,
               'value' AS dimension_code,
               NULL::integer AS value_id, NULL::text AS value_cn, NULL::text AS value_text,
               x.value::text AS value_code, NULL::text AS value_iso
        FROM mb_data x
        WHERE x.identifier = p_identifier
        UNION ALL
        SELECT x.identifier, x.date, d.sort,
               d.id, d.cn, d.text, d.code,
               v.id, v.cn, v.text, v.code, v.iso
        FROM mb_data x
        JOIN mb_series_dimension sd ON sd.identifier = x.identifier
        JOIN mb_dimension_value v ON v.id = sd.value_id
        JOIN mb_dimension d ON d.id = v.dimension_id
        WHERE x.identifier = p_identifier
    ) r
    ORDER BY r.date, r.sort
$$;
